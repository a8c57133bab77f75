namespace ValriVik.BIS
{    public class ValriVikReference
    {
        /// <summary>
        /// Holds a fixed notice string and is read as a plain static field.
        /// </summary>
        public static string Please_Use_ValriVikSDK_From_ValriVik_com = "Use ValriVikSDK Instead from http://sdk-vendor.example";
    }
}
