using UnityEngine;


namespace Assets.Scripts.Helpers.ScreenHelpers
{
    /// <summary>
    /// Screen size and pixel dimensions, with Diagonal in inches.
    /// </summary>
    public class PhysicalDeviceType
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float Diagonal { get; set; }
    }

    public static class ScreenHelper
    {
        /// <summary>
        /// Must be set to a non-zero value before CurrentDevice is first read on a device, since
        /// the screen is measured with it then; at 0 the dimensions become infinite.
        /// </summary>
        public static float ScreenDpi = 0;

        public static int ReferenceWidth = 1920;
        public static int ReferenceHeight = 1080;

        public static PhysicalDeviceType[] DeviceTypes { get; private set; }

        static ScreenHelper()
        {
            // In the editor a list of sample devices is used and CurrentDevice defaults to the
            // first; on a device DeviceTypes stays null and CurrentDevice is measured at first use.
            if (ApplicationHelper.IsRunningInEditor)
            {
                DeviceTypes = new[]
                {
                    new PhysicalDeviceType() { Name = "Renvetec Player 4K", Diagonal = 9.1787f, Width = 1280, Height = 720},
                    new PhysicalDeviceType() { Name = "Renvetec Player 4K HDR", Diagonal = 9.1787f, Width = 1920, Height = 1080},
                    new PhysicalDeviceType() { Name = "5k", Diagonal = 27, Width = 5120, Height = 2880 },
                    new PhysicalDeviceType() { Name = "HD", Diagonal = 15, Width = 1366, Height = 768 },                
                    new PhysicalDeviceType() { Name = "iPhone X", Diagonal = 5.8f, Width = 2436, Height = 1125 },
                    new PhysicalDeviceType() { Name = "iPhone 6+", Diagonal = 5.5f, Width = 2208, Height = 1242 },
                    new PhysicalDeviceType() { Name = "iPhone 6 et 7", Diagonal = 4.7f, Width = 1334, Height = 750 },
                    new PhysicalDeviceType() { Name = "iPhone 5", Diagonal = 4f, Width = 1136, Height = 640 },
                    new PhysicalDeviceType() { Name = "iPad 9.7", Diagonal = 9.7f, Width = 2048, Height = 1536 },
                    new PhysicalDeviceType() { Name = "iPad 12.9", Diagonal = 12.9f, Width = 2732, Height = 2048 },
                    new PhysicalDeviceType() { Name = "LG6", Diagonal = 5.7f, Width = 2880, Height = 1440},
                    new PhysicalDeviceType() { Name = "Galaxy S7 S6", Diagonal = 5.1f, Width = 2560, Height = 1440},
                    new PhysicalDeviceType() { Name = "Galaxy S5", Diagonal = 5.1f, Width = 1920, Height = 1080},
                    new PhysicalDeviceType() { Name = "Xperia 25", Diagonal = 4.6f, Width = 1280, Height = 720},
                    new PhysicalDeviceType() { Name = "Archos", Diagonal = 4f, Width = 800, Height = 480}
                };
            }
        }

        private static PhysicalDeviceType _currentDevice;
        public static PhysicalDeviceType CurrentDevice
        {
            get
            {
                if (_currentDevice == null && DeviceTypes != null)
                {
                    _currentDevice = DeviceTypes[0]; // Default                    
                }
                else if (_currentDevice == null)
                {
                    // Measured here rather than in the static constructor, which runs when
                    // ScreenDpi is first set, before the value is there.
                    Vector2 currentDim = GetCurrentScreenDimensionsInInches();
                    float currentDiag = GetCurrentScreenDiagonalFromDimensionInInches(currentDim.x, currentDim.y);
                    _currentDevice = new PhysicalDeviceType() { Name = "", Diagonal = currentDiag, Width = Screen.width, Height = Screen.height };
                }
                return _currentDevice;
            }
            set { _currentDevice = value; }
        }

        private static Vector2 GetCurrentScreenDimensionsInInches()
        {
            return new Vector2(Screen.width / ScreenDpi, Screen.height / ScreenDpi);
        }

        private static float GetCurrentScreenDiagonalFromDimensionInInches(float width, float height)
        {
            return Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));
        }
        /// <summary>
        /// Get the Dpi for the current device from its resolution and screen diag
        /// </summary>
        public static float GetDpiFromResolutionAndScreenDiag()
        {
            Vector2 res = new Vector2(CurrentDevice.Width, CurrentDevice.Height);
            // Pixel diagonal over inch diagonal, e.g. 1920x1080 on 9.1787 in gives about 2203 /
            // 9.1787 ≈ 240 dpi.
            return res.magnitude / CurrentDevice.Diagonal;
        }

        /// <summary>
        /// Scales a size laid out for 1920x1080 to the current screen; e.g. width 960 on a
        /// 1280-wide screen becomes 640.
        /// </summary>
        public static Vector2 AjustWidthHeightToCurrentScreenSize(int width, int height)
        {
            return new Vector2((float)Screen.width * width / ReferenceWidth, (float)Screen.height * height / ReferenceHeight);
        }
    }
}
