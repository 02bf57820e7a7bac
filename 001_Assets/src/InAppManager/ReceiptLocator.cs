using System.IO;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit.InApp
{
    /// <summary>
    /// Finds the App Store receipt of the app: the StoreKit folder of the app's sandbox, beside its Documents folder.
    /// </summary>
    public static class ReceiptLocator
    {
        public static string GetReceiptPath()
        {
            string sandbox = Path.GetDirectoryName(Application.persistentDataPath);
            return Path.Combine(sandbox, "StoreKit", "receipt");
        }
    }
}
