using Evritor.Reviewer.Common;

namespace NextGen.LicenseManager.Api.Settings
{
    public static class ZentitleOptions
    {
        /// <summary>
        /// Each setting is read through Utils.GetConst on every property access; nothing is cached.
        /// </summary>
        public static string ProductId => Utils.GetConst("phdrtr1hstrh").Key;
        public static string TenantId => Utils.GetConst("tp2oihreourr").Key;
        public static string ZentitleUrl => Utils.GetConst("zumnef3ouraa").Key;
        public static string TenantRsaKeyModulus => TENANT_RSA_PUBLICKEY_MODULUS;

        /// <summary>
        /// The pieces are compile-time constants joined into one modulus string; splitting only
        /// keeps lines short, so no separators may be added between them.
        /// </summary>
        private const string TENANT_RSA_PUBLICKEY_MODULUS = "5nUxiT8V9sHmV4YUZPLnemnO-boxrRZvtzxPMcucdUSQieJC1TA7V-Tk" +
                                                             "iSXCIxWg5rIhoLHzP-EyIS9olIMpOX5ytd_8ie3TfyqM-lG_8Rbt6pX" +
                                                             "nMkV0vB03nTOWZfogOhHVbw7PYbhCuXPJDx47MBYtIQaqTGsFBH0pu-" +
                                                             "cxLD7Io_SzUqxxXGnRYzsrV3Z2x39vxkcLI3YfK90Bmvp_xmTUAwBz" +
                                                             "PklZIcHShIpgsatk_cJIg-eQ7MX_ic_Dgr21BGACwc46xt8b440AXx" +
                                                             "ST8XCgB9ZdDGCViUtvqsWUfdWaDrU89_rkjZb5S0OqcFmjK_IicRcy" +
                                                             "RYwxR49Cu5nH8Q";
    }
}
