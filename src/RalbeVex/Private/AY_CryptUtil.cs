/*
 * Store signature check: an RSA PKCS#1 v1.5 signature with SHA-1 (as Google Play signs purchase
 * data) against a 2048-bit public key given as X.509 SubjectPublicKeyInfo bytes. A missing or
 * malformed key or signature fails the check.
 */
using System.Security.Cryptography;

namespace RalbeVex.Private
{
    public class AY_CryptUtil
    {
        public static bool VerifySignature_2048_Bit_PKCS1_v1_5(byte[] data, byte[] signature, byte[] publicKey)
        {
            if (data == null || signature == null || signature.Length == 0 || publicKey == null || publicKey.Length == 0)
                return false;

            using (RSA rsa = RSA.Create())
            {
                try
                {
                    int bytesRead;
                    rsa.ImportSubjectPublicKeyInfo(publicKey, out bytesRead);
                    if (rsa.KeySize != 2048)
                        return false;
                    return rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
                catch (CryptographicException)
                {
                    return false;
                }
            }
        }
    }
}
