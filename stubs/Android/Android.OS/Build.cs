// Stand-in for Android.OS.Build (Mono.Android): the device's fixed description.
namespace Android.OS
{
    public enum BuildVersionCodes { IceCreamSandwich = 14, IceCreamSandwichMr1 = 15, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }

    public static class Build
    {
        public static string Serial = "STANDIN0001";
        public static string Manufacturer = "StandIn";
        public static string Model = "StandIn Phone";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt = BuildVersionCodes.P;
            public static string Release = "9";
        }
    }
}
