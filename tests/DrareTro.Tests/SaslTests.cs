using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Core.SASL.Plain;
using Raldatro.DrareTro.Core.SASL.SCRAM_SHA1;
using Xunit;

namespace DrareTro.Tests
{
    public class SaslTests
    {
        private static string Text(string base64) { return Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
        private static string B64(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)); }
        private static string Hex(byte[] b) { return string.Concat(b.Select(x => x.ToString("x2"))); }
        private static byte[] Md5(byte[] b) { return MD5.Create().ComputeHash(b); }
        private static byte[] Md5(string s) { return Md5(Encoding.UTF8.GetBytes(s)); }
        private static byte[] Hmac(byte[] key, string s) { return new HMACSHA1(key).ComputeHash(Encoding.UTF8.GetBytes(s)); }

        private static Dictionary<string, string> Pairs(string text)
        {
            return text.Split(',').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1].Trim('"'));
        }

        [Fact]
        public void PlainClientSendsAuthcidAndPasswordAndServerChecksThem()
        {
            var client = new PlainAuthMechanism(new JabberID("juliet@example.com"), "pencil", 1);
            SASLMechanismRequest auth = client.GenerateMechanismRequest();
            Assert.Equal("PLAIN", auth.Mechanism);
            Assert.Equal("\0juliet\0pencil", Text(auth.CData));

            JabberID checkedJid = null;
            var server = new PlainAuthMechanism((secret, jid, socket) =>
            {
                checkedJid = jid;
                return secret == "pencil" ? new GenericPrincipal(new GenericIdentity(jid.ToString()), null) : null;
            }, "example.com");
            Assert.IsType<SASLSuccessResponse>(server.GenerateChallenge(auth));
            Assert.Equal("juliet@example.com", checkedJid.ToString());
            Assert.Equal("juliet@example.com", server.AuthorizationID.ToString());

            var wrong = new SASLMechanismRequest("PLAIN") { CData = B64("\0juliet\0wrong") };
            Assert.IsType<SASLFailureResponse>(server.GenerateChallenge(wrong));
        }

        [Fact]
        public void DigestMD5ClientResponseMatchesRfc2831()
        {
            var client = new DigestMD5AuthMechanism(new JabberID("chris@elwood.innosoft.com"), "elwood.innosoft.com", "secret", 0);
            client.GenerateMechanismRequest();
            var challenge = new SASLChallengeResponse(B64("realm=\"elwood.innosoft.com\",nonce=\"OA6MG9tEQGm2hh\",qop=\"auth\",algorithm=md5-sess,charset=utf-8"));
            var response = Assert.IsType<SASLResponse>(client.GenerateResponse(challenge));
            Dictionary<string, string> r = Pairs(Text(response.SASLResponseBas64));

            Assert.Equal("chris", r["username"]);
            Assert.Equal("OA6MG9tEQGm2hh", r["nonce"]);
            Assert.Equal("xmpp/elwood.innosoft.com", r["digest-uri"]);
            string a1Tail = ":OA6MG9tEQGm2hh:" + r["cnonce"] + (r.ContainsKey("authzid") && r["authzid"].Length > 0 ? ":" + r["authzid"] : "");
            byte[] a1 = Md5("chris:elwood.innosoft.com:secret").Concat(Encoding.UTF8.GetBytes(a1Tail)).ToArray();
            string expected = Hex(Md5(Hex(Md5(a1)) + ":OA6MG9tEQGm2hh:" + r["nc"] + ":" + r["cnonce"] + ":auth:" + Hex(Md5("AUTHENTICATE:xmpp/elwood.innosoft.com"))));
            Assert.Equal(expected, r["response"]);
        }

        [Fact]
        public void DigestMD5ClientRefusesChallengeForAnotherRealm()
        {
            var client = new DigestMD5AuthMechanism(new JabberID("chris@elwood.innosoft.com"), "elwood.innosoft.com", "secret", 0);
            client.GenerateMechanismRequest();
            var challenge = new SASLChallengeResponse(B64("realm=\"other.example\",nonce=\"OA6MG9tEQGm2hh\",qop=\"auth\",algorithm=md5-sess,charset=utf-8"));
            Assert.Throws<RealmNotSupportedByServerException>(() => client.GenerateResponse(challenge));
        }

        [Fact]
        public void ScramSha1ClientProofAndServerSignatureMatchRfc5802()
        {
            var client = new SCRAMSHA1AuthMechanism(new JabberID("user@example.com"), "example.com", "pencil");
            string clientFirst = Text(client.GenerateMechanismRequest().CData);
            Assert.StartsWith("n,,n=user,r=", clientFirst);
            string clientNonce = clientFirst.Substring("n,,n=user,r=".Length);

            string serverFirst = "r=" + clientNonce + "3rfcNHYJY1ZVvWVs7j,s=QSXCR+Q6sek8bf92,i=4096";
            var final = (SASLResponse)client.GenerateResponse(new SASLChallengeResponse(B64(serverFirst)));
            string clientFinal = Text(final.SASLResponseBas64);

            string withoutProof = "c=biws,r=" + clientNonce + "3rfcNHYJY1ZVvWVs7j";
            Assert.StartsWith(withoutProof + ",p=", clientFinal);
            string authMessage = "n=user,r=" + clientNonce + "," + serverFirst + "," + withoutProof;
            byte[] salted = new Rfc2898DeriveBytes("pencil", Convert.FromBase64String("QSXCR+Q6sek8bf92"), 4096).GetBytes(20);
            byte[] clientKey = Hmac(salted, "Client Key");
            byte[] signature = Hmac(new SHA1Managed().ComputeHash(clientKey), authMessage);
            byte[] proof = clientKey.Select((b, i) => (byte)(b ^ signature[i])).ToArray();
            Assert.Equal(Convert.ToBase64String(proof), clientFinal.Substring(withoutProof.Length + 3));

            string serverSignature = Convert.ToBase64String(Hmac(Hmac(salted, "Server Key"), authMessage));
            Assert.True(client.ProcessSuccess(new SASLSuccessResponse { SuccessData = B64("v=" + serverSignature) }));
            Assert.False(client.ProcessSuccess(new SASLSuccessResponse { SuccessData = B64("v=" + Convert.ToBase64String(new byte[20])) }));
        }
    }
}
