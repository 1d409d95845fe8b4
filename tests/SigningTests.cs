/*
 * Checks AmazonUtility's signing against fixed expected values: the signature of a given canonical
 * request, HMAC-SHA256, the query string built from parameters, and a full pre-signed URL for a
 * CDN file. The last test rebuilds the canonical request from the URL's own query and signs it
 * again, so the signing chain and the URL's layout are tested together. The assembly attribute
 * turns off parallel test runs for all classes in the assembly, because they share
 * WebEnvironment.Instance, the stub's world and the temp sync store.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Quadanor.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Xunit;

    using global::Amazon.Util;

    using Quadanor.Core.Social;
    using Quadanor.Core.WebServices;

    public class SigningTests
    {
        [Fact]
        public void ComputeSignatureSignsThePublishedExample()
        {
            // The lines are, in order: method, path, query, each header followed by a newline, an
            // empty line, the signed header list and the payload hash.
            const string CANONICAL_REQUEST = "GET\n/\nAction=ListUsers&Version=2010-05-08\n" +
                "content-type:application/x-www-form-urlencoded; charset=utf-8\nhost:iam.amazonaws.com\n" +
                "x-amz-date:20150830T123600Z\n\ncontent-type;host;x-amz-date\n" +
                "e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855";

            var result = AmazonUtility.ComputeSignature("AKIDEXAMPLE", "wJalrXUtnFEMI/K7MDENG+bPxRfiCYEXAMPLEKEY",
                "us-east-1", new DateTime(2015, 8, 30, 12, 36, 0, DateTimeKind.Utc), "iam",
                "content-type;host;x-amz-date", CANONICAL_REQUEST);

            Assert.Equal("5d672d79c15b13162d9279b0855cfba6789a8edb4c82c400e06b5924a6f2b5d7", result.Signature);
        }

        [Fact]
        public void HMACSHA256MatchesRfc4231()
        {
            // The key is 20 bytes of 0x0b. ToHex with true gives lowercase hex, matching the
            // expected text.
            byte[] key = Enumerable.Repeat((byte)0x0b, 20).ToArray();

            Assert.Equal("b0344c61d8db38535ca8afceaf0bf12b881dc200c9833da726e9376c2e32cff7",
                AWSSDKUtils.ToHex(AmazonUtility.HMACSHA256("Hi There", key), true));
        }

        [Fact]
        public void GetParametersAsStringSortsEncodesAndLeavesOutNulls()
        {
            // The entries are added in the order b, c, a. The expected text is sorted by key,
            // leaves out the null-valued c, and encodes "/" as %2F and a space as %20, not as "+".
            var parameters = new Dictionary<string, string> { { "b", "x/y z" }, { "c", null }, { "a", "1" } };

            Assert.Equal("a=1&b=x%2Fy%20z", AmazonUtility.GetParametersAsString(parameters));
            // An empty dictionary gives an empty string, with no stray separator.
            Assert.Equal(string.Empty, AmazonUtility.GetParametersAsString(new Dictionary<string, string>()));
        }

        [Fact]
        public void GetPreSignedURLSignsTheCdnFile()
        {
            // These values stay on the singleton for any later test, which is one reason tests
            // don't run in parallel.
            WebEnvironment.Instance.Region = "eu-west-1";
            WebEnvironment.Instance.CdnUrl = "cdn-bucket";

            var url = new Uri(AmazonUtility.GetPreSignedURL("levels/one.json"));

            Assert.Equal("s3.eu-west-1.amazonaws.com", url.Host);
            Assert.Equal("/cdn-bucket/levels/one.json", url.AbsolutePath);
            // This takes everything between the leading "?" and the signature parameter. For
            // "?a=1&X-Amz-Signature=s", IndexOf gives 4 and Substring(1, 3) gives "a=1".
            string query = url.Query.Substring(1, url.Query.IndexOf("&X-Amz-Signature=") - 1);
            Dictionary<string, string> parameters = query.Split('&').ToDictionary(p => p.Split('=')[0], p => p.Split('=')[1]);
            // The test reads the signing time back from the URL as UTC, so the date scope and the
            // recomputed signature use the same instant as GetPreSignedURL, not the test's own
            // clock.
            DateTime signedAt = DateTime.ParseExact(parameters["X-Amz-Date"], "yyyyMMddTHHmmssZ",
                CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            Assert.Equal("AWS4-HMAC-SHA256", parameters["X-Amz-Algorithm"]);
            Assert.Equal($"YOUR_AWS_ACCESS_KEY%2F{signedAt:yyyyMMdd}%2Feu-west-1%2Fs3%2Faws4_request",
                parameters["X-Amz-Credential"]);
            Assert.Equal("3600", parameters["X-Amz-Expires"]);
            Assert.Equal("host", parameters["X-Amz-SignedHeaders"]);

            // The query goes into the canonical request unchanged, so this only matches if
            // GetPreSignedURL already writes its parameters in the order and encoding it signs.
            // The host is the only signed header, and the payload is UNSIGNED-PAYLOAD.
            string canonicalRequest = $"GET\n/cdn-bucket/levels/one.json\n{query}\nhost:s3.eu-west-1.amazonaws.com\n\n" +
                "host\nUNSIGNED-PAYLOAD";
            string signature = AmazonUtility.ComputeSignature(Amazon.ACCESS_KEY, Amazon.SECRET_KEY, "eu-west-1", signedAt,
                "s3", "host", canonicalRequest).Signature;
            Assert.EndsWith("&X-Amz-Signature=" + signature, url.Query);
        }
    }
}
