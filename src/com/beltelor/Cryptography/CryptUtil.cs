using System.Security.Cryptography;

namespace com.beltelor.Cryptography {
  public static class CryptUtil {
    /// <summary>
    /// Checks an RSA SHA-1 PKCS#1 v1.5 signature; publicKey is a DER SubjectPublicKeyInfo.
    /// False, never a throw, for a bad key or signature.
    /// </summary>
    public static bool VerifySignature_2048_Bit_PKCS1_v1_5(byte[] data, byte[] signature, byte[] publicKey) {
      try {
        using var rsa = RSA.Create();
        rsa.ImportSubjectPublicKeyInfo(publicKey, out _);
        return rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
      }
      catch (System.Exception) { return false; }
    }
  }
}
