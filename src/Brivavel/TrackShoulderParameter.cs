using UnityEngine;

namespace Brivavel
{
    /// <summary>
    /// Offset and Width are measured from the road edge at RoadWidth, outward from the centre line.
    /// </summary>
    public class TrackShoulderParameter
    {
        /// <summary>
        /// 與 ROAD 的間距
        /// </summary>
        public float Offset;

        /// <summary>
        /// Shoulder 的寬度
        /// </summary>
        public float Width;

        /// <summary>
        /// Shoulder 的高度
        /// </summary>
        public float Height;

        /// <summary>
        /// Shoulder 的 UV 比例
        /// </summary>
        public float UVScale;

        /// <summary>
        /// Shoulder 的材質名稱
        /// </summary>
        public string Material;

        /// <summary>
        /// 內部 (靠近賽道側) 的紋理坐標
        /// 垂直/水平
        /// </summary>
        public Vector2 InnerVerticalUV;

        /// <summary>
        /// x and y are the V values across the top face; the vertical pair is used on the side
        /// faces.
        /// </summary>
        public Vector2 InnerHorizontalUV;

        /// <summary>
        /// 外部的紋理坐標
        /// 垂直/水平
        /// </summary>
        public Vector2 OutterVerticalUV;

        public Vector2 OutterHorizontalUV;

        /// <summary>
        /// 參考到的賽道主題
        /// </summary>
        public TrackThemeBase theme;

        public enum SideType
        {
            Inside,
            Outside,
            BothSides
        }

        public SideType Side;

        /// <summary>
        /// 賽道邊緣部位要渲染到的 Layer Name
        /// </summary>
        public string Layer;
    }
}
