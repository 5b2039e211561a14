/*
 * Composites a character's enabled textures, plus an optional background and mask, into one new
 * RenderTexture. GetTextureList gathers the background entry and one entry per enabled UITexture
 * under the UIGirl. Where a PatternTexture points at that UITexture, it also attaches that
 * pattern's settings, then it sorts the entries by depth. Build draws the entries in that order,
 * ping-ponging between temporary render textures so that each draw blends over the previous result
 * through _BlendTex, applies the mask in a last pass and copies the result out. SetBackground and
 * SetMask must be called before Build, which reads their state.
 */
namespace Brivavel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Pattern settings copied from a PatternTexture when the entries are gathered; a non-null
    /// instance on an entry makes Build draw that entry with material pass 2.
    /// </summary>
    class PatternInfo
    {
        public Texture mainTexture;
        public Texture maskTexture;
        public Texture patternTexture;
        public Color baseColor;
        public bool useAdditive;
    }

    /// <summary>
    /// One layer to draw: Size and Position are in canvas pixel units, and Depth sets the drawing
    /// order, lowest first.
    /// </summary>
    class TextureEntry
    {
        public Vector2 Size;
        public Vector2 Position;
        public Texture Texture;
        public int Depth;
        public PatternInfo PatternInfo;
    }

    public class GirlImageBuilder
    {
        /// <summary>
        /// Kept across Build calls until SetBackground is called again.
        /// </summary>
        TextureEntry backgroundEntry;
        Texture maskTexture;

        /// <summary>
        /// Stores the background as an entry centred on offset, with Position as its top-left
        /// corner in y-up units. For example, a 512x256 texture at scale (1,1) and offset (0,200)
        /// gets Size (512,256) and Position (-256,328). A null texture removes the background.
        /// </summary>
        public void SetBackground(Texture bg, Vector2 offset, Vector2 scale)
        {
            if (bg == null)
            {
                backgroundEntry = null;
                return;
            }

            backgroundEntry = new TextureEntry();
            backgroundEntry.Texture = bg;
            backgroundEntry.Size = new Vector2(bg.width * scale.x, bg.height * scale.y);
            backgroundEntry.Position = offset - new Vector2(backgroundEntry.Size.x, -backgroundEntry.Size.y) * 0.5f;


            // Lowest possible depth; because OrderBy is stable and the background is added first,
            // it draws as the first layer whenever it is in the list.
            backgroundEntry.Depth = int.MinValue;
        }

        /// <summary>
        /// A null mask makes Build skip the masking pass.
        /// </summary>
        public void SetMask(Texture mask)
        {
            this.maskTexture = mask;
        }

        /// <summary>
        /// 캐릭터 이미지를 만들어준다. (네트워크 이미지와 같이 UIGirl과 연동하여 사용)
        /// </summary>
        /// <param name="uiGirl">이미지를 생성할 UIGirl 개체</param>
        /// <param name="imgWidth">만들 텍스쳐넓이</param>
        /// <param name="imgHeight">만들 텍스쳐높이</param>
        /// <param name="offset">캐릭터 위치 오프셋</param>
        /// <param name="ClearColor">배경 색상</param>
        /// <param name="bFast">빠름여부</param>
        public RenderTexture Build(UIGirl uiGirl, int imgWidth, int imgHeight, Vector2 offset, Color ClearColor = default(Color),
            bool bFast = false)
        {

            // Depth-sorted layers; the list is empty when uiGirl is null, and the result is then
            // just the cleared canvas, masked if a mask is set.
            var entries = GetTextureList(uiGirl);

            // Blits change the active render target, so the caller's target is restored at the
            // end.
            var original = RenderTexture.active;

            bool bgSet = backgroundEntry != null;

            var builderMaterial = GetMaterial();

            // render1 holds the composite so far; each iteration draws into a fresh render2,
            // releases render1 and makes render2 the new render1.
            var render1 = RenderTexture.GetTemporary(imgWidth, imgHeight);

            // Starts the composite as the clear colour so the first layer blends over it.
            ClearRenderTarget(render1, ClearColor);

            for (int i = 0, l = entries.Count; i < l; i++)
            {
                var entry = entries[i];

                var render2 = RenderTexture.GetTemporary(imgWidth, imgHeight);
                
                render2.isPowerOfTwo = true;
                Graphics.SetRenderTarget(render2);
                GL.Clear(true, true, ClearColor);
                
                GL.PushMatrix();
                GL.Viewport(new Rect(0f, 0f, imgWidth, imgHeight));
                // Pixel-space projection the size of the canvas, undone by PopMatrix below.
                GL.LoadPixelMatrix(0f, imgWidth, 0f, imgHeight);
                
                if(entry.PatternInfo == null)
                {
                    builderMaterial.SetPass(0);
					builderMaterial.SetTexture("_MainTex", entry.Texture);
					builderMaterial.SetTexture("_BlendTex", render1);
					
					// Shifts the entry position by half the canvas, so a 256x256 canvas turns
					// (-256,328) into (-128,200).
					Vector2 pos = new Vector2(
						                entry.Position.x + imgWidth * 0.5f, 
						                entry.Position.y - imgHeight * 0.5f);
				
					// The character offset moves every layer except the background, which is layer
					// 0 whenever one is set; offset.x is subtracted and offset.y added.
					if(bgSet == false || i != 0)
					{
						pos += new Vector2(-offset.x, offset.y);
					}
					
					
					builderMaterial.SetVector("PositionSize",  new Vector4(pos.x, pos.y, entry.Size.x, entry.Size.y));
					builderMaterial.SetVector("CanvasSize", new Vector4(imgWidth, imgHeight, 0,0));
				
					Graphics.Blit(null, render2, builderMaterial, 0);
                }
                else
                {
                    PatternInfo pattern = entry.PatternInfo;
                    
                    // Pass 2 takes the same placement values as the plain path, plus the pattern
                    // textures, colour and blend switches set below.
                    builderMaterial.SetPass(2);
					builderMaterial.SetTexture("_MainTex", entry.Texture);
					
					builderMaterial.SetTexture("_BlendTex", render1);
					
					
						Vector2 pos = new Vector2(
						                entry.Position.x + imgWidth * 0.5f, 
						                entry.Position.y - imgHeight * 0.5f);
				
					if(bgSet == false || i != 0)
					{
						pos += new Vector2(-offset.x, offset.y);
					}
					
					builderMaterial.SetVector("PositionSize",  new Vector4(pos.x, pos.y, entry.Size.x, entry.Size.y));
					builderMaterial.SetVector("CanvasSize", new Vector4(imgWidth, imgHeight, 0,0));
					
					
					
					// Sets _MainTex again to the pattern's main texture, which GetTextureList read
					// from the same UITexture as entry.Texture.
					builderMaterial.SetTexture("_MainTex", pattern.mainTexture);
					builderMaterial.SetTexture("_MaskTex", pattern.maskTexture);
						
					builderMaterial.SetVector("_MultiplyColor", pattern.baseColor);
					// Exactly one of the two blend switches is 1: multiply by default, add when
					// useAdditive is set.
					builderMaterial.SetFloat("_BlendingMultiply", pattern.useAdditive ? 0 : 1);
					builderMaterial.SetFloat("_BlendingAdd", pattern.useAdditive ? 1 : 0);
					builderMaterial.SetTexture("_PatternTex", pattern.patternTexture);
						
					// Tiles the pattern by the size ratio of the two textures, so a 512x512 main
					// texture and a 128x128 pattern give scale (4,4); both textures must be
					// non-null here.
					builderMaterial.SetTextureScale("_PatternTex", new Vector2((float) pattern.mainTexture.width / pattern.patternTexture.width,
					                                                              (float) pattern.mainTexture.height / pattern.patternTexture.height));
					
					Graphics.Blit(null, render2, builderMaterial, 2);
                }
                
                GL.PopMatrix();

                // The previous composite is no longer needed once render2 has blended over it.
                RenderTexture.ReleaseTemporary(render1);
                render1 = render2;
            }

            Graphics.SetRenderTarget(null);
            
            // Pass 1 combines the finished composite with the mask texture into one more temporary
            // target.
            if (maskTexture != null)
            {
                var render2 = RenderTexture.GetTemporary(imgWidth, imgHeight);
                render2.isPowerOfTwo = true;
                Graphics.SetRenderTarget(render2);
                GL.Clear(true, true, ClearColor);
                
                GL.PushMatrix();
                GL.Viewport(new Rect(0f, 0f, imgWidth, imgHeight));
                GL.LoadPixelMatrix(0f, imgWidth, 0f, imgHeight);
                
                builderMaterial.SetPass(0);
                builderMaterial.SetTexture("_MainTex", render1);
                builderMaterial.SetTexture("_MaskTex", maskTexture);
                
                Graphics.Blit(null, render2, builderMaterial, 1);
                
                GL.PopMatrix();
                RenderTexture.ReleaseTemporary(render1);
                
                render1 = render2;
            }
            
            // Unlike the temporaries, the returned texture belongs to the caller, who must destroy
            // it when done.
            var result = new RenderTexture(imgWidth, imgHeight, 24);

            
            Graphics.Blit(render1, result);
            
            RenderTexture.ReleaseTemporary(render1);

            RenderTexture.active = original;

            // Each Build instantiates its own material, so it is destroyed here rather than left
            // behind, one copy per call.
            UnityEngine.Object.Destroy(builderMaterial);


            return result;
        }

        /// <summary>
        /// Clears both the colour and depth of rt, then unbinds it.
        /// </summary>
        void ClearRenderTarget(RenderTexture rt, Color clearColor)
        {
            Graphics.SetRenderTarget(rt);
            GL.Clear(true, true, clearColor);
            Graphics.SetRenderTarget(null);
        }

        public Material GetMaterial()
        {
            // A fresh material instance is made on every Build call; Build destroys it when done.
            Material mat = UnityEngine.Object.Instantiate(Resources.Load("Shaders/Custom/Effect/GirlImageBuilderMaterial")) as Material;
            return mat;
        }

        /// <summary>
        /// Returns an empty list for a null uiGirl, even if a background is set. If several
        /// PatternTexture components point at the same UITexture, the last one found wins, because
        /// the loop does not stop at a match.
        /// </summary>
        internal List<TextureEntry> GetTextureList(UIGirl uiGirl)
        {
            var entries = new List<TextureEntry>();

            if (uiGirl != null)
            {
                var goGirl = uiGirl.gameObject;

                if (backgroundEntry != null)
                {
                    entries.Add(backgroundEntry);
                }

                var patterns = goGirl.GetComponentsInChildren<PatternTexture>();
                var textures = goGirl.GetComponentsInChildren<UITexture>();

                foreach (var uiTex in textures)
                {
                    if (uiTex.enabled)
                    {
                        var entry = new TextureEntry();
                        entry.Texture = uiTex.mainTexture;
                        entry.Size = uiTex.localSize;
                        var pos = uiTex.transform.localPosition;
                        entry.Position = new Vector2(pos.x, pos.y);
                        // Copies the UITexture depth, the only sort key used below.
                        entry.Depth = uiTex.depth;

                        for (int i = 0; i < patterns.Count(); i++)
                        {
                            var pattern = patterns[i];
                            if (pattern.baseTexture == uiTex)
                            {
                                var patternInfo = new PatternInfo();
                                patternInfo.mainTexture = pattern.baseTexture.mainTexture;
                                patternInfo.maskTexture = pattern.maskTexture;
                                patternInfo.patternTexture = pattern.patternTexture;
                                patternInfo.baseColor = pattern.baseColor;
                                patternInfo.useAdditive = pattern.useAdditive;

                                entry.PatternInfo = patternInfo;
                            }
                        }

                        entries.Add(entry);
                    }
                }
            }

            // OrderBy is stable, so entries with equal depth keep the order in which they were
            // gathered.
            var listOrdered = entries.OrderBy(e => e.Depth).ToList();
            return listOrdered;
        }
    }
}
