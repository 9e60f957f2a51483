/*
 * Decides whether the tool may run, either from a signed key or from a trial counted from the
 * first run. Every reader goes through ReadStore, which creates the store file with today's date
 * on line one, so the trial clock starts at the first call that touches the file. CheckLicense
 * falls back to the trial only when line two holds no key. A bad key yields Invalid, not trial.
 * TryReadKey checks the RSA signature before splitting the payload, and CheckLicense then compares
 * machine and expiry in that order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MyTool
{
    /// <summary>
    /// 授权管理：试用期（自首次运行起计）与授权密钥，保存在用户应用数据目录下的 license.dat 中。
    /// 密钥格式：Base64(机器码|授权类型|到期日 yyyy-MM-dd) + "." + Base64(RSA-SHA256 签名)。
    /// 这里只有公钥，只能校验密钥，不能生成密钥。
    /// </summary>
    public static class LicenseManager
    {
        public enum LicenseStatus { Valid, Trial, Expired, HardwareMismatch, Invalid }

        internal const int TrialDays = 30;
        private const string DateFormat = "yyyy-MM-dd";

        // 校验签名用的 RSA 公钥（2048 位模数，指数 65537）
        private const string PublicModulus =
            "pnY73LO9+kg6U91ttnwXaWNh+OshDgIyd8yjW/ZSHnj1QvmT5zVPRUbkM+LnYxNHAHkYIcmgod+59RZ43RxY4NUZO95+6srhDCdS5ZJ/" +
            "defU4AceqnYl7VjII4Lml/2BJMMXw6yZ2RfFWdSpEnZUhaEgzlZ0/pPwdebNmlIPG1gvUr9rlzNjZIBl5w93PNCbG/o8V7VKvs1k3o2W" +
            "HsNjcLiXRN5/y3H4HTVidu94PkQVFBQihnmJpOf0AHsD22wf4c2w90WtzCYYfenlHtppvKUSXtbuOVYsYNYxbURle8YEYBpa/wRChETJ" +
            "99xTg9cQtTQLOHjd8FbYie3iA+aYQQ==";

        // 存储目录；测试可改到临时目录
        internal static string StorageFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MyTool");

        // 第一行：首次运行日期；第二行：授权密钥
        internal static string StorePath => Path.Combine(StorageFolder, "license.dat");

        /// <summary>
        /// Because the checks run in this order, a key for another machine that has also expired
        /// reports HardwareMismatch. A key still counts as valid on its expiry day, since only a
        /// later date fails.
        /// </summary>
        public static LicenseStatus CheckLicense(out string detail)
        {
            string key = GetStoredLicenseKey();
            if (string.IsNullOrEmpty(key))
            {
                int days = GetTrialRemainingDays();
                detail = days > 0 ? $"试用期剩余 {days} 天" : "试用期已结束";
                return days > 0 ? LicenseStatus.Trial : LicenseStatus.Expired;
            }

            string[] fields;
            DateTime expiry;
            if (!TryReadKey(key, out fields, out expiry))
            {
                detail = "密钥格式错误或签名校验失败";
                return LicenseStatus.Invalid;
            }
            if (fields[0] != GetMachineFingerprint())
            {
                detail = "密钥绑定的机器码与本机不符";
                return LicenseStatus.HardwareMismatch;
            }
            if (DateTime.Today > expiry)
            {
                detail = $"授权已于 {fields[2]} 到期";
                return LicenseStatus.Expired;
            }
            detail = $"授权类型：{fields[1]}，有效期至 {fields[2]}";
            return LicenseStatus.Valid;
        }

        public static int GetTrialRemainingDays()
        {
            DateTime firstRun;
            string[] lines = ReadStore();
            // 日期无法识别时按试用期已结束处理
            if (!DateTime.TryParseExact(lines[0], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out firstRun))
                return 0;
            // Example: a first run ten days ago gives 30 - 10 = 20. Only the lower bound is
            // clamped, so a first-run date in the future gives more than 30.
            return Math.Max(0, TrialDays - (DateTime.Today - firstRun).Days);
        }

        public static string GetMachineFingerprint()
        {
            // A change in machine name, user name, processor count or PROCESSOR_IDENTIFIER changes
            // the fingerprint, and existing keys then report HardwareMismatch.
            string raw = string.Join("|", Environment.MachineName, Environment.UserName,
                Environment.OSVersion.Platform, Environment.Is64BitOperatingSystem, Environment.ProcessorCount,
                Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"));
            using (SHA256 sha = SHA256.Create())
            {
                // Only the first 8 hash bytes are kept. This gives 23 characters of uppercase hex
                // pairs joined by dashes, and CheckLicense compares fields[0] to this exact text.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(raw)), 0, 8);
            }
        }

        public static string GetStoredLicenseKey()
        {
            string[] lines = ReadStore();
            return lines.Length > 1 ? lines[1].Trim() : "";
        }

        public static string GetLicenseType()
        {
            string[] fields;
            DateTime expiry;
            return TryReadKey(GetStoredLicenseKey(), out fields, out expiry) ? fields[1] : "";
        }

        public static void SaveLicenseKey(string key)
        {
            string[] lines = ReadStore();
            // Line one is written back as it was read, so the trial start date is kept. A null or
            // empty key makes CheckLicense use the trial again.
            File.WriteAllLines(StorePath, new[] { lines[0], key ?? "" });
        }

        // 读取存储文件；首次运行时记下当天日期
        private static string[] ReadStore()
        {
            if (!File.Exists(StorePath))
            {
                Directory.CreateDirectory(StorageFolder);
                File.WriteAllLines(StorePath, new[] { DateTime.Today.ToString(DateFormat, CultureInfo.InvariantCulture) });
            }
            string[] lines = File.ReadAllLines(StorePath);
            // An empty file comes back as one empty line so callers can index lines[0]. That empty
            // date makes GetTrialRemainingDays return 0.
            return lines.Length > 0 ? lines : new[] { "" };
        }

        // 校验签名并拆出 机器码、授权类型、到期日
        private static bool TryReadKey(string key, out string[] fields, out DateTime expiry)
        {
            fields = null;
            expiry = DateTime.MinValue;
            try
            {
                string[] parts = key.Split('.');
                if (parts.Length != 2)
                    return false;
                byte[] payload = Convert.FromBase64String(parts[0]);
                byte[] signature = Convert.FromBase64String(parts[1]);
                using (RSA rsa = RSA.Create())
                {
                    // The exponent bytes 1, 0, 1 are 65537 in big-endian order.
                    rsa.ImportParameters(new RSAParameters
                    {
                        Modulus = Convert.FromBase64String(PublicModulus),
                        Exponent = new byte[] { 1, 0, 1 }
                    });
                    if (!rsa.VerifyData(payload, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                        return false;
                }
                // The payload is split only after the signature matches. A signed payload with
                // other than three fields, or with a date not in yyyy-MM-dd form, still fails.
                fields = Encoding.UTF8.GetString(payload).Split('|');
                return fields.Length == 3 &&
                    DateTime.TryParseExact(fields[2], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry);
            }
            catch (Exception)
            {
                // Base64 或签名格式错误
                return false;
            }
        }
    }
}
