// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security; package not available here): accepts only receipts that the stand-in store issued.
using System;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string pMessage) : base(pMessage)
        {
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            // This returns a fixed array, not the key set up for the app as in Unity IAP.
            return new byte[] { 0x53, 0x54, 0x41, 0x4E, 0x44, 0x49, 0x4E };
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] pGooglePublicKey, byte[] pAppleRootCert, string pAppBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string pReceipt)
        {
            try
            {
                using JsonDocument receipt = JsonDocument.Parse(pReceipt);
                string payload = receipt.RootElement.GetProperty("Payload").GetString();
                // Checks against StandInStore.Sign, not the store signatures Unity IAP verifies
                // with the constructor's keys, which are ignored here.
                if (receipt.RootElement.GetProperty("Signature").GetString() != StandInStore.Sign(payload))
                {
                    throw new IAPSecurityException("Receipt signature is invalid.");
                }
                using JsonDocument data = JsonDocument.Parse(payload);
                JsonElement r = data.RootElement;
                return new IPurchaseReceipt[] { new Receipt(r.GetProperty("productId").GetString(), r.GetProperty("purchaseTime").GetDateTime(), r.GetProperty("orderId").GetString()) };
            }
            catch (Exception e) when (e is not IAPSecurityException)
            {
                throw new IAPSecurityException("Receipt is not valid: " + e.Message);
            }
        }

        private class Receipt : IPurchaseReceipt
        {
            public Receipt(string pProductId, DateTime pDate, string pTransactionId)
            {
                productID = pProductId;
                purchaseDate = pDate;
                transactionID = pTransactionId;
            }

            public string productID { get; }
            public DateTime purchaseDate { get; }
            public string transactionID { get; }
        }
    }
}
