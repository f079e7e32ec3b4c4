using System.Collections.Generic;
using System.Management;

namespace ResidentApplication
{
    /// <summary>
    /// ネットワークサーバーの共有一覧
    /// </summary>
    public static class NetShare
    {
        /// <summary>
        /// "\\server" または "\\server\" の共有を、そのサーバーの Win32_Share から "\\server\share" で返す
        /// </summary>
        public static List<string> GetNetShares(string server)
        {
            string name = server.Trim('\\');
            var shares = new List<string>();
            var scope = new ManagementScope(@"\\" + name + @"\root\cimv2");
            using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT Name FROM Win32_Share")))
            {
                foreach (ManagementObject share in searcher.Get())
                {
                    shares.Add(@"\\" + name + @"\" + share["Name"]);
                }
            }

            return shares;
        }
    }
}
