/*
 * Stores the device's native screen size once, then sets a full-screen resolution scaled from it
 * by either full size or a reduced ratio. Init must run before the other methods so the stored
 * size is set.
 */
using UnityEngine;

namespace NorbeVex
{
    ///<summary> 根据设备像素（长宽）设定初始分辨率，</summary>
    public class MobileResolution
    {
        private static int nativeWidth;
        private static int nativeHeight;

        /// <summary>
        /// 初始化MobileResolution类。
        /// </summary>
        public static void Init()
        {
            nativeWidth = Screen.width;
            nativeHeight = Screen.height;
        }

        /// <summary>
        /// 设定分辨率为高或者低分辨率。
        /// </summary>
        public static void SetResolution(bool isHighResolution)
        {
            var resolutionRatio = GetResolutionRatio(isHighResolution);
            // Width and height are scaled by the same ratio, which keeps the aspect ratio, and the
            // int casts truncate.
            Screen.SetResolution((int)(nativeWidth * resolutionRatio), (int)(nativeHeight * resolutionRatio), true);
        }

        /// <summary>
        /// 获得分辨率缩放（最小720P）
        /// </summary>
        public static float GetResolutionRatio(bool isHighResolution)
        {
            if (nativeWidth == 0 || nativeHeight == 0)
            {
                return 1;
            }

            if (isHighResolution)
            {
                return 1.0f;
            }

            // Low resolution targets half the native height, clamped to at least 720. For example,
            // 2160 gives 1080, a ratio of 0.5, while 1080 gives 540, which is raised to 720, a
            // ratio of about 0.667.
            float width = nativeHeight * 0.5f;
            width = width < 720 ? 720 : width;
            return width / nativeHeight;
        }
    }
}
