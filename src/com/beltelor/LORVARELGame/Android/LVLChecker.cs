/*
 * Checks an Android license reply: it asks the licensing service for a response, verifies the
 * signed payload against a 2048-bit RSA public key, parses the payload and compares it with the
 * reply fields. The returned future succeeds with Unit only if the signature is valid, parsing
 * succeeds, every compared field matches, the user ID is present and the code is LICENSED;
 * otherwise it fails.
 */
using System;
using System.Linq;
using com.beltelor.Cryptography;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Android {
  public static class LVLChecker {
    public static Future<Unit> check(float timeoutS, string base64PublicKey) {
      // The key arrives Base64-encoded; decoding it here lets the byte overload do all the work.
      return check(timeoutS, Convert.FromBase64String(base64PublicKey));
    }

    public static Future<Unit> check(float timeoutS, byte[] publicKey) {
      Fn<string, Future<Unit>> failedFuture =
        msg => Future.failed<Unit>(new IllegalStateException(msg));

      return LVLService.check(timeoutS).flatMap(response => {
        // We have a response, verify the encrypted response came from the LVL server and not
        // from an attacker. The embedding and sending over the Internet of a public key is
        // robust in the context of Android applications, since the application is essentially
        // immutable.
        var dataBytes = System.Text.Encoding.UTF8.GetBytes(response.signedData);
        var signatureBytes = Convert.FromBase64String(response.signature);
        var isValid = CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(
          dataBytes, signatureBytes, publicKey
        );
        if (!isValid) return failedFuture("Cannot validate server response!");

        // All good, server didn't lie about the server response.

        var parsedDataEither = ResponseData.parse(response.signedData);
        // A parse error string and a failed field check both become a failed future; None from the
        // field check means success.
        return parsedDataEither.fold(
          failedFuture,
          rd => check(response, rd).fold(
            () => Future.successful(F.unit),
            failedFuture
          )
        );
      });
    }

    /// <summary>
    /// Returns the first problem found as a message holding both the reply and the parsed data, or
    /// None when all checks pass.
    /// </summary>
    static Option<string> check(LVLService.Response response, ResponseData parsedData) {
      Fn<string, Option<string>> msg = prefix => F.some(
        prefix + ": [response=" + response + "] [parsed=" + parsedData + "]"
      );
      // Fields from the signed payload must equal the ones the service passed alongside it, so a
      // payload from a different request or package is refused.
      if (response.responseCode != parsedData.responseCode) return msg("Response codes don't match");
      if (response.nonce != parsedData.nonce) return msg("Nonce doesn't match");
      if (response.packageName != parsedData.packageName) return msg("Package name doesn't match");
      if (response.versionCode != parsedData.versionCode) return msg("Version code doesn't match");
      if (string.IsNullOrEmpty(parsedData.userId)) return msg("User ID is empty");

      // The code is checked last, so a NOT_LICENSED or RETRY reply that is otherwise consistent
      // still fails here as a bad code.
      if (parsedData.responseCode != LVLService.LICENSED) return msg("Bad response code");
      return F.none<string>();
    }

    struct ResponseData {
      public readonly int responseCode;
      public readonly long nonce;
      public readonly long timestamp;
      public readonly string packageName;
      public readonly string versionCode;
      public readonly string userId;
      public readonly string extra;

      public ResponseData(int responseCode, long nonce, long timestamp, string packageName, string versionCode,
                          string userId, string extra) {
        this.responseCode = responseCode;
        this.nonce = nonce;
        this.timestamp = timestamp;
        this.packageName = packageName;
        this.versionCode = versionCode;
        this.userId = userId;
        this.extra = extra;
      }

      public override string ToString() {
        return string.Format(
          "responseCode: {0}, nonce: {1}, timestamp: {2}, packageName: {3}, versionCode: {4}, userId: {5}, extra: {6}",
          responseCode, nonce, timestamp, packageName, versionCode, userId, extra
        );
      }

      public static Either<string, ResponseData> parse(string signedData) {
        // Splits only at the first colon, so the extra part may itself contain colons:
        // "0|5|pkg|3|u|9:a:b" gives extra "a:b"; with no colon the extra part is empty.
        var parts = signedData.Split(new[] { ':' }, 2);
        var firstPart = parts[0];
        var extraData = parts.get(1).getOrElse(string.Empty);

        // Parse the received server response after verifying the integrity of the response.
        var fields = firstPart.Split('|');
        // Fields beyond the sixth are ignored.
        if (fields.Length < 6) {
          return F.left<string, ResponseData>("Wrong number of fields.");
        }

        var responseCodeE = fields[0].parseInt();
        var nonceE = fields[1].parseLong();
        var packageName = fields[2];
        var versionCode = fields[3];
        var userId = fields[4];
        var timestampE = fields[5].parseLong();

        // Parses in order code, nonce, timestamp; the first failed parse's Left is returned and
        // later results are not used.
        return responseCodeE
          .flatMapRight(responseCode => nonceE
            .flatMapRight(nonce => timestampE
              .mapRight(timestamp => new ResponseData(
                responseCode, nonce, timestamp, packageName, versionCode, userId, extraData
              ))
            )
          );
      }
    }
  }
}
