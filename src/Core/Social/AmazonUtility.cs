namespace Quadanor.Core.Social
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    using UnityEngine;
    using UnityEngine.Networking;
    using global::Amazon.Runtime;
    using global::Amazon.Runtime.Internal.Auth;
    using global::Amazon.Util;
    using Quadanor.Core.WebServices;

    /// <summary>
    /// Builds query-string pre-signed S3 GET URLs using AWS Signature Version 4.
    /// </summary>
    public static class AmazonUtility
    {
        public static string GetPreSignedURL(string filePath)
        {
            // The CDN host URL is used as the bucket segment of a path-style URL.
            return GetPreSignedURL(
                Amazon.ACCESS_KEY,
                Amazon.SECRET_KEY,
                WebEnvironment.Instance.Region,
                WebEnvironment.Instance.GetActiveHostUrl(WebEnvironment.Host.CDN),
                filePath
            );
        }

        public static string GetPreSignedURL(string accessKey, string secretKey, string region,
            string bucketName, string filePath)
        {
            const string SERVICE = "s3";
            // A single timestamp is read once, so the scope date, X-Amz-Date and the signing key
            // always agree, even if the call runs across midnight UTC.
            DateTime signedAt = DateTime.UtcNow;

            string fileUrl = $"https://{SERVICE}.{region}.amazonaws.com/{bucketName}/{filePath}";
            const string HASH_ALGORITHM = "AWS4-HMAC-SHA256";
            string credentialString = $"{accessKey}/{AWS4Signer.FormatDateTime(signedAt, "yyyyMMdd")}/{region}/{SERVICE}/aws4_request";
            string currentTime = AWS4Signer.FormatDateTime(signedAt, "yyyyMMddTHHmmssZ");

            Dictionary<string, string> query = new Dictionary<string, string> {
                { "X-Amz-Algorithm", HASH_ALGORITHM },
                { "X-Amz-Credential", credentialString },
                { "X-Amz-Date", currentTime },
                { "X-Amz-Expires", "3600" },
                { "X-Amz-SignedHeaders", "host" }
            };

            Dictionary<string, string> headers = new Dictionary<string, string> {
                { "host", $"{SERVICE}.{region}.amazonaws.com" }
            };

            string path = $"/{bucketName}/{filePath}";
            string canonicalHeaders = string.Empty;
            string signedHeaders = string.Empty;
            // The canonical query leaves out X-Amz-Signature, which cannot be known until signing
            // is done.
            string canonicalQueryString = AmazonUtility.GetParametersAsString(query);

            // Headers are sorted by key, lowercased and trimmed, and each ends with a newline, as
            // canonical form requires.
            foreach (var header in headers.OrderBy(x => x.Key))
            {
                canonicalHeaders += $"{header.Key.ToLower()}:{header.Value.Trim()}\n";
                signedHeaders += $";{header.Key.ToLower()}";
            }

            // Drops the leading semicolon, so ";host" becomes "host". The headers dictionary must
            // hold at least one entry.
            signedHeaders = signedHeaders.Substring(1, signedHeaders.Length - 1);

            const string HTTP_METHOD = "GET";
            const string HASHED_PAYLOAD = "UNSIGNED-PAYLOAD";
            // Trim removes the last newline from canonicalHeaders, and "\n\n" puts it back along
            // with the blank separator line.
            string canonicalRequest = $"{HTTP_METHOD}\n{path.Trim()}\n{canonicalQueryString.Trim()}" +
                $"\n{canonicalHeaders.Trim()}\n\n{signedHeaders.Trim()}\n{HASHED_PAYLOAD}";

            Debug.Log(canonicalRequest);
            string signature = AmazonUtility.ComputeSignature(accessKey, secretKey, region, signedAt, SERVICE,
                signedHeaders, canonicalRequest).Signature;

            // The signature goes last and is never part of the string that was signed.
            return $"{fileUrl}?{canonicalQueryString}&X-Amz-Signature={signature}";
        }

        public static byte[] HMACSHA256(string data, byte[] key)
        {
            const string HMAC = "HmacSHA256";
            KeyedHashAlgorithm algorithm = KeyedHashAlgorithm.Create(HMAC);
            algorithm.Key = key;

            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Computes the signature for the specified request using the
        /// specific signing configuration.
        /// </summary>
        /// <param name="awsAccessKey">
        /// The access key used with the client's calculation for signature.
        /// </param>
        /// <param name="awsSecretAccessKey">
        /// The secret access key used with the client's calculation for signature.
        /// </param>
        /// <param name="region">
        /// The name of the region used with the client's calculation for signature.
        /// </param>
        /// <param name="signedAt">The timestamp to use with the signer</param>
        /// <param name="service">The name of the service to sign the request with</param>
        /// <param name="signedHeaders">Semicolon de-limited list of header names to use during signing process</param>
        /// <param name="canonicalRequest">The canonical request to sign</param>
        /// <returns>A result with Signature and part of the calculation from get signing key.</returns>
        public static AWS4SigningResult ComputeSignature(string awsAccessKey, string awsSecretAccessKey,
            string region, DateTime signedAt, string service, string signedHeaders, string canonicalRequest) {

            // Format date for scope
            string dateStamp = AWS4Signer.FormatDateTime(signedAt, "yyyyMMdd");
            // Reference: http://docs.aws.amazon.com/general/latest/gr/sigv4-create-string-to-sign.html
            var scope = string.Format(CultureInfo.InvariantCulture,
                "{0}/{1}/{2}/{3}",
                dateStamp,
                region,
                service,
                "aws4_request");

            // string to sign
            StringBuilder stringToSign = new StringBuilder();
            // The string to sign is made of the algorithm, the timestamp, the scope, and then the
            // lowercase hex hash of the canonical request.
            string stringToSignFormat = string.Format(CultureInfo.InvariantCulture,
                "{0}-{1}\n{2}\n{3}",
                "AWS4",
                "HMAC-SHA256",
                AWS4Signer.FormatDateTime(signedAt, "yyyyMMddTHHmmssZ"),
                scope
                );

            stringToSign.Append(stringToSignFormat);
            stringToSign.Append("\n");
            byte[] canonicalHash = AWS4Signer.ComputeHash(canonicalRequest);
            stringToSign.Append(AWSSDKUtils.ToHex(canonicalHash, true));

            // Reference: http://docs.aws.amazon.com/general/latest/gr/sigv4-calculate-signature.html
            // In AWS4 the signing key is composed from several parts. These are:
            //   1) AWSSecretKey - this value is always prefixed with AWS4 and is supplied in binary format
            //   2) The date of the request, e.g. 20130615 - multiple uses
            //   3) The region for the request e.g. us-east-1 - multipe uses
            //   4) The service of the request e.g. iam - multiple uses
            var signingKey = AWS4Signer.ComposeSigningKey(
                awsSecretAccessKey,
                region,
                dateStamp,
                service
                );
            string stringToSignValue = stringToSign.ToString();
            // The signature is the HMAC-SHA256 of the string to sign, keyed with the derived key.
            byte[] hashKeyResult = AWS4Signer.ComputeKeyedHash(SigningAlgorithm.HmacSHA256, signingKey,
                stringToSignValue);

            return new AWS4SigningResult(awsAccessKey, signedAt, signedHeaders, scope, signingKey, hashKeyResult);
        }

        /// <summary>
        /// Keys are sorted and only the values are URL-encoded, so keys must already be URL-safe.
        /// Null values are skipped, and an empty result gives an empty string. For example {b=2,
        /// a=1} becomes "a=1&amp;b=2".
        /// </summary>
        public static string GetParametersAsString(IDictionary<string, string> parameters)
        {
            var keys = new string[parameters.Keys.Count];
            parameters.Keys.CopyTo(keys, 0);
            Array.Sort(keys);

            var builder = new StringBuilder(512);
            foreach (var key in keys)
            {
                var value = parameters[key];
                if (value == null) continue;

                builder.Append(key);
                builder.Append('=');
                builder.Append(AWSSDKUtils.UrlEncode(value, false));
                builder.Append('&');
            }

            var str = builder.ToString();
            if (str.Length == 0)
                return string.Empty;

            // Removes the trailing '&'.
            return str.Remove(str.Length - 1);
        }
    }
}
