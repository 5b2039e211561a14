namespace Brivavel
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Builds a car's decal texture. A decal bound to a car model (S_DecalBindInfo) has a decal
    /// layer and a mask layer, the images "Image/Decal/[model]/decal_[index]" and
    /// ".../mask_[index]", each covering the whole body. The layers are drawn in order into a
    /// render texture, then the decal is laid over the body colour through the mask.
    /// </summary>
    public class CarDecalBuilder
    {
        const int Size = 1024;

        public List<DecalComponent> GetDecalList(S_DecalBindInfo bindInfo)
        {
            return GetLayers(bindInfo, "decal_");
        }

        public List<DecalComponent> GetMaskList(S_DecalBindInfo bindInfo)
        {
            return GetLayers(bindInfo, "mask_");
        }

        List<DecalComponent> GetLayers(S_DecalBindInfo bindInfo, string prefix)
        {
            var layers = new List<DecalComponent>();
            if (bindInfo == null)
                return layers;

            var layer = new DecalComponent();
            layer.SetTexturePath("Image/Decal/" + bindInfo.ModelHigh + "/" + prefix + bindInfo.DecalIndex);
            layer.position = Vector2.zero;
            layer.scaling = Vector2.one;
            layer.uv = Vector2.one;
            layer.color = Color.white;
            layers.Add(layer);
            return layers;
        }

        /// <summary>The decal layers on a clear background; the flags mirror the layers' UVs.</summary>
        public Texture BuildDecal(List<DecalComponent> layers, bool flipU, bool flipV)
        {
            return DrawLayers(layers, flipU, flipV, new Color(0f, 0f, 0f, 0f));
        }

        /// <summary>The mask layers on black: white where the decal shows.</summary>
        public Texture BuildMask(List<DecalComponent> layers, bool flipU, bool flipV)
        {
            return DrawLayers(layers, flipU, flipV, Color.black);
        }

        /// <summary>
        /// The body texture (or plain body colour when there is none) with the decal laid over it
        /// where the mask is white. The caller owns the result.
        /// </summary>
        public Texture Build(Texture2D body, Color bodyColor, Texture decal, Texture mask, bool flipMaskU, bool flipMaskV)
        {
            var material = GetMaterial();
            var result = new RenderTexture(Size, Size, 0);

            Graphics.SetRenderTarget(result);
            GL.Clear(true, true, bodyColor);
            Graphics.SetRenderTarget(null);

            material.SetTexture("_MainTex", body);
            material.SetColor("_Color", bodyColor);
            material.SetTexture("_DecalTex", decal);
            material.SetTexture("_MaskTex", mask);
            material.SetTextureScale("_MaskTex", new Vector2(flipMaskU ? -1f : 1f, flipMaskV ? -1f : 1f));
            Graphics.Blit(body, result, material, 1);
            UnityEngine.Object.Destroy(material);

            return result;
        }

        RenderTexture DrawLayers(List<DecalComponent> layers, bool flipU, bool flipV, Color clearColor)
        {
            var material = GetMaterial();
            var sorted = new List<DecalComponent>(layers);
            sorted.Sort((a, b) => a.order.CompareTo(b.order));

            // Ping-pong as in GirlImageBuilder: each layer is blended over the previous result.
            var render1 = RenderTexture.GetTemporary(Size, Size);
            Graphics.SetRenderTarget(render1);
            GL.Clear(true, true, clearColor);

            foreach (var layer in sorted)
            {
                if (layer.texture == null)
                    continue;

                var render2 = RenderTexture.GetTemporary(Size, Size);
                material.SetTexture("_MainTex", layer.texture);
                material.SetTexture("_BlendTex", render1);
                material.SetColor("_Color", layer.color);
                material.SetFloat("_Rotation", layer.rotation);
                material.SetVector("PositionSize", new Vector4(layer.position.x * Size, layer.position.y * Size,
                                                               layer.scaling.x * Size, layer.scaling.y * Size));
                material.SetTextureScale("_MainTex", new Vector2(flipU ? -layer.uv.x : layer.uv.x, flipV ? -layer.uv.y : layer.uv.y));
                Graphics.Blit(null, render2, material, 0);

                RenderTexture.ReleaseTemporary(render1);
                render1 = render2;
            }

            var result = new RenderTexture(Size, Size, 0);
            Graphics.Blit(render1, result);
            RenderTexture.ReleaseTemporary(render1);
            Graphics.SetRenderTarget(null);
            UnityEngine.Object.Destroy(material);
            return result;
        }

        Material GetMaterial()
        {
            return new Material(Shader.Find("Custom/Effect/CarDecalBuilder"));
        }
    }
}
