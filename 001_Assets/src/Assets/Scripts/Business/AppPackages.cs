/*
 * Holds the Android package names of the companion apps as public static strings; they can be
 * reassigned and are not constants.
 */
namespace Assets.Scripts.Business
{
    class AppPackages
    {
        public static string Explorer = "com.elvenix.zappitiexplorer";
        public static string Video = "com.elvenix.zmc4k";
        public static string ScreenSaver = "com.elvenix.zappitiscreensaver";
        public static string Music = "com.elvenix.zappitimusic";
        public static string Service = "com.elvenix.zappitiservice";
    }
}
