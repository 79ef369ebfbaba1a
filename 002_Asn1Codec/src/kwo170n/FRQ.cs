/*
 * Holds one key as a primary key packet with revocation and revoker entries, user ids, user
 * attributes and subkeys, and serves signing, verifying, certifying, revoking and session-key
 * encryption and decryption from it. The static `f` runs a state machine over a parsed packet list
 * and builds `FRQ` objects, one per primary key or leading revocation signature. The static `r`,
 * `v` and `O` flatten keys back into packets in a fixed order and write them with `FFn.r`. Most
 * instance operations first call `EnsureNotRevoked` and then pick a usable primary key or subkey
 * through `FindKey` and `IsKeyUsable`. Primary and secondary user-id text is cached in
 * `keyParts.x` and `otherUserIds` by `BuildUserIdText`.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace kwo170n
{
    internal sealed class FRQ : RdE
    {
        /// <summary>
        /// Parser states used by `f`. The loading code relies on the numeric order: a key is only
        /// kept at the end when the state is `StateUserId` or higher.
        /// </summary>
        private const int StateKey = 0;
        private const int StateKeySignature = 1;
        private const int StateUserId = 2;
        private const int StateUserIdSignature = 3;
        private const int StateUserAttribute = 4;
        private const int StateSubkey = 5;
        private const int StateRevocationCertificate = 6;
        /// <summary>
        /// Holds two kinds of `FRa` entries. Those whose `g()` is true act as revocations of this
        /// key, and `IndexOfRevocation` finds the first of them. Those whose `g()` is false are
        /// listed as revokers by `E(GrowableByteBuffer)`.
        /// </summary>
        private ObjectVector revocations;
        private ObjectVector userAttributes;
        /// <summary>
        /// Cache filled by `BuildUserIdText` with every user id except the chosen primary one,
        /// separated by ", ".
        /// </summary>
        private GrowableByteBuffer otherUserIds;
        /// <summary>
        /// `T` is the primary key packet, which is null for a revocation-certificate-only entry.
        /// `amt` lists the subkeys in load order; `IndexOfKeyId` numbers them from 1, with 0 for
        /// the primary key. `x` caches the primary user-id text.
        /// </summary>
        private a.q keyParts;

        public FRQ()
        {
            // Every collection starts empty, so the loops in other methods run zero times on a
            // fresh key. `T` stays null until `f` or `F` sets it.
            keyParts.amt = new ObjectVector();
            W = new ObjectVector();
            revocations = new ObjectVector();
            userAttributes = new ObjectVector();
            keyParts.x = new GrowableByteBuffer();
            otherUserIds = new GrowableByteBuffer();
            keyParts.T = null;
            base.j = false;
        }

        public bool L()
        {
            // True only when the primary packet's `u()` is 5, the type `f` loads as an `FFg`.
            // Every operation that needs the secret half checks this first and throws code 508
            // otherwise.
            return keyParts.T != null && ((FRS)keyParts.T).u() == 5;
        }

        public bool E()
        {
            return keyParts.T == null;
        }

        public bool O()
        {
            // A revocation certificate has no primary key, only a revocation entry. `f` builds one
            // when a key block starts with a signature packet.
            return keyParts.T == null && IndexOfRevocation() >= 0;
        }

        public void O(GrowableByteBuffer result)
        {
            // Needs a primary key; on a revocation-certificate entry `keyParts.T` is null and this
            // call fails.
            FgL.df(keyParts.T.B(), "dd-MMM-yyyy HH:mm:ss", result);
        }

        public void C(GrowableByteBuffer result)
        {
            // Version 4 takes its input from the first user id's `w()`, so at least one user id is
            // needed. Version 3 derives it from the key packet itself through `FgL.y`. Any other
            // version throws 508.
            if (keyParts.T.T() == 4)
            {
                var primaryUserId = (FRj)W.r(0);
                FgL.Z(primaryUserId.w(), keyParts.T.B(), result);
            }
            else if (keyParts.T.T() == 3)
            {
                FgL.Z(FgL.y(keyParts.T.L()), keyParts.T.B(), result);
            }
            else
            {
                throw new CodedException(508, "Unknown version, should not happen!");
            }
        }

        public void L(GrowableByteBuffer result)
        {
            var keyId = new GrowableByteBuffer();
            // For a revocation certificate there is no key packet, so the short form falls back to
            // `B`, which returns the `P()` value of the revocation entry.
            if (O())
            {
                B(result);
            }
            else
            {
                // `y` fills the short id and `X` (used in `B`) the long id. Both are formatted by
                // `FgL.dd` over the buffer's bytes and length.
                keyParts.T.y(keyId);
                FgL.dd(keyId.w(), keyId.O(), result);
            }
        }

        public void B(GrowableByteBuffer result)
        {
            var keyId = new GrowableByteBuffer();
            if (O())
            {
                var revocation = (FRa)revocations.r(IndexOfRevocation());
                result.m(revocation.P());
            }
            else
            {
                keyParts.T.X(keyId);
                FgL.dd(keyId.w(), keyId.O(), result);
            }
        }

        public void P(GrowableByteBuffer result)
        {
            // Passing false reuses the cached text when `keyParts.x` is already non-empty. A
            // rebuild happens only after a new user id is added by `u`.
            BuildUserIdText(false);
            result.y(otherUserIds.i(), otherUserIds.O());
        }

        public string v()
        {
            string name;
            // Only keys with a version above 3 report their own `u()` value. Older versions always
            // pass 255 to `FgL.QN`.
            if (keyParts.T.T() > 3)
            {
                name = FgL.QN(keyParts.T.u());
            }
            else
            {
                name = FgL.QN(255);
            }
            return name;
        }

        public int T()
        {
            return keyParts.T.v();
        }

        public int X()
        {
            // Scales the packet's `r()` value by 8; for example, 128 gives 1024.
            return keyParts.T.r() * 8;
        }

        public int r()
        {
            var primaryUserId = (FRj)W.r(0);
            // Combines the first user id's flags with every subkey's `C()` by bitwise OR. For
            // example, 3 from the user id and 12 from one subkey give 15. `u` passes this to
            // `AddUserId`, which needs bit 2 set.
            int flags = primaryUserId.J();
            for (int i = 0; i < keyParts.amt.v(); i++)
            {
                var subkey = (FRw)keyParts.amt.r(i);
                flags |= subkey.C();
            }
            return flags;
        }

        public int K()
        {
            var primaryUserId = (FRj)W.r(0);
            return primaryUserId.D();
        }

        public void S(GrowableByteBuffer result)
        {
            BuildUserIdText(false);
            result.y(keyParts.x.i(), keyParts.x.O());
        }

        public void Q(GrowableByteBuffer result)
        {
            var primaryUserId = (FRj)W.r(0);
            primaryUserId.u(result);
        }

        public void a(GrowableByteBuffer result)
        {
            var primaryUserId = (FRj)W.r(0);
            primaryUserId.L(result);
        }

        public void K(GrowableByteBuffer result)
        {
            var primaryUserId = (FRj)W.r(0);
            primaryUserId.i(result);
        }

        public void E(GrowableByteBuffer result)
        {
            var revoker = new GrowableByteBuffer();
            for (int i = 0; i < revocations.v(); i++)
            {
                var revocation = (FRa)revocations.r(i);
                // Entries with `g()` true are revocations, not revokers, and are left out of the
                // comma-separated list.
                if (revocation.g())
                {
                    continue;
                }
                if (result.O() > 0)
                {
                    result.S(", ");
                }
                // The same buffer is refilled for each revoker and normalised by `FgL.L` before
                // its text is appended to `result`.
                revoker.m(revocation.C());
                FgL.L(revoker);
                result.S(revoker.i());
            }
        }

        public bool J()
        {
            return IndexOfRevocation() >= 0;
        }

        public int D()
        {
            // Returns 0 when there is no active revocation, otherwise the reason code of the first
            // entry found by `IndexOfRevocation`. `EnsureNotRevoked` treats reasons 1 and 3
            // differently from all others.
            if (!J())
            {
                return 0;
            }
            var revocation = (FRa)revocations.r(IndexOfRevocation());
            return revocation.L();
        }

        public void y(GrowableByteBuffer result)
        {
            // The result is cleared first, so it stays empty when the key is not revoked.
            result.D();
            if (J())
            {
                var revocation = (FRa)revocations.r(IndexOfRevocation());
                revocation.S(result);
            }
        }

        public ObjectVector w()
        {
            return (ObjectVector)keyParts.amt;
        }

        public ObjectVector g()
        {
            return W;
        }

        public ObjectVector Ln()
        {
            return revocations;
        }

        public void r(FRQ target)
        {
            // Only public material goes to the target: a new `FFR` is built from the primary
            // packet's `v()` and `zx()`. Subkeys are copied with `K(copy, true)`, and user ids,
            // revocations and attributes are cloned. Any failure inside the loops is rethrown as a
            // `CodedException`.
            target.keyParts.T = new FFR();
            target.keyParts.T.P(((FRS)keyParts.T).v(), keyParts.T.zx());
            try
            {
                for (int i = 0; i < keyParts.amt.v(); i++)
                {
                    var source = (FRw)keyParts.amt.r(i);
                    var copy = new FRw();
                    source.K(copy, true);
                    ListAddProxy.R<object, ArrayList>(target.keyParts.amt, copy, 173, 206);
                }
                for (int i = 0; i < W.v(); i++)
                {
                    ListAddProxy.R<object, ArrayList>(target.W, ((FRj)W.r(i)).Clone(), 23, 116);
                }
                for (int i = 0; i < revocations.v(); i++)
                {
                    ListAddProxy.R<object, ArrayList>(target.revocations, ((FRa)revocations.r(i)).Clone(), 866, 769);
                }
                for (int i = 0; i < userAttributes.v(); i++)
                {
                    ListAddProxy.R<object, ArrayList>(target.userAttributes, ((FRY)userAttributes.r(i)).Clone(), 43, 72);
                }
            }
            catch (Exception ex)
            {
                throw new CodedException(ex);
            }
        }

        public bool Oh(string userId)
        {
            return IndexOfUserId(userId) > -1;
        }

        public bool OO(string keyId)
        {
            return IndexOfKeyId(keyId) > -1;
        }

        public void Od(string password)
        {
            if (!L())
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            var secretKey = (FFg)keyParts.T;
            // `N` is given the password for the primary secret key. What it does on a wrong
            // password depends on `FFg`.
            secretKey.N(password);
        }

        public void T(string oldPassword, string newPassword)
        {
            if (!L())
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            var secretKey = (FFg)keyParts.T;
            // The old password goes through `N` before `w` applies the new one. If `N` throws, the
            // protection is left unchanged.
            secretKey.N(oldPassword);
            secretKey.w(newPassword);
        }

        public void u(FRQ signer, string password, byte hashAlgorithm, string userId)
        {
            if (!(signer != null && signer.L()))
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            var primaryUserId = (FRj)W.r(0);
            // The new user id is self-signed with the signer's secret primary packet. It uses the
            // combined flags from `r()` and the first user id's `w()` as expiration.
            // `BuildUserIdText(true)` then forces the cached text to reflect the added entry.
            AddUserId(userId, (FFg)signer.keyParts.T, password, r(), hashAlgorithm, primaryUserId.w());
            BuildUserIdText(true);
        }

        public void g(FRQ signer, string password, int expiration)
        {
            if (!(signer != null && signer.L()))
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            // The signer must not be revoked at any time (0 means "now"). Then the first key able
            // to sign is used to re-sign every user id and subkey with the new expiration.
            signer.EnsureNotRevoked(0L);
            var signingKey = (FFg)signer.FindKey("*", false, true);
            if (signingKey == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            for (int i = 0; i < W.v(); i++)
            {
                var userId = (FRj)W.r(i);
                userId.K(signingKey, password, expiration);
            }
            for (int i = 0; i < keyParts.amt.v(); i++)
            {
                var subkey = (FRw)keyParts.amt.r(i);
                subkey.w(signingKey, password, expiration);
            }
        }

        public void f(byte hashAlgorithm, FRX onePassSignature)
        {
            if (!L())
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            EnsureNotRevoked(0L);
            var signingKey = (FFg)FindKey("*", false, true);
            if (signingKey == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            var keyId = new GrowableByteBuffer();
            // Fills a one-pass signature header: hash algorithm, the signing key's algorithm from
            // `u()`, a fixed 0 for `C`, and the signing key's long id from `X`.
            onePassSignature.N(hashAlgorithm);
            onePassSignature.Q(signingKey.u());
            onePassSignature.C(0);
            signingKey.X(keyId);
            onePassSignature.y(keyId.w(), keyId.O());
        }

        public void E(HashAlgorithm hash, byte hashAlgorithm, string password, FFS signature)
        {
            if (!L())
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            EnsureNotRevoked(0L);
            var signingKey = (FFg)FindKey("*", false, true);
            if (signingKey == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            // Type values 0 are set with `g` and `E`. The signing key may be the primary key or
            // the first usable subkey, as chosen by `FindKey`.
            signature.g(0);
            signature.E(0);
            signature.S(hashAlgorithm);
            signature.y((int)signingKey.u());
            signature.P(signingKey, password, hash);
        }

        public bool H(FFS signature, string keyId, HashAlgorithm hash)
        {
            // The revocation check uses the signature's own `aa()` time. For revocation reasons 1
            // or 3, signatures the revocation entry's `X` accepts can still verify.
            EnsureNotRevoked(signature.aa());
            FFR key = FindKey(keyId, false, true);
            if (key == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            return signature.P(key, hash);
        }

        public void OU(FFE sessionKeyPacket)
        {
            EnsureNotRevoked(0L);
            // Picks the first key usable for encryption: the primary key first, then each subkey
            // whose `g()` is false. The chosen key's long id and algorithm are written into the
            // packet before encryption.
            FFR key = FindKey("*", true, false);
            if (key == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            var keyId = new GrowableByteBuffer();
            key.X(keyId);
            sessionKeyPacket.r(keyId.w(), keyId.O());
            sessionKeyPacket.N(key.u());
            try
            {
                var encryptor = key.Bd();
                sessionKeyPacket.J(encryptor);
            }
            catch (CryptographicException ex)
            {
                // Only `CryptographicException` is turned into code 123; other exceptions pass
                // through unchanged.
                throw new CodedException(ex, 123, "Cannot encrypt secret key.");
            }
        }

        public void Q(FFE sessionKeyPacket, string password)
        {
            if (!L())
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            var keyId = new GrowableByteBuffer();
            // The packet's `u()` bytes (8 of them) are formatted into the same text form
            // `IndexOfKeyId` compares against. This is how the matching decryption key or subkey
            // is located.
            FgL.dd(sessionKeyPacket.u(), 8, keyId);
            EnsureNotRevoked(0L);
            var secretKey = (FFg)FindKey(keyId.i(), true, false);
            if (secretKey == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            try
            {
                var decryptor = secretKey.J(password);
                sessionKeyPacket.w(decryptor);
            }
            catch (CryptographicException ex)
            {
                throw new CodedException(ex, 130, "Cannot decrypt secret key.");
            }
        }

        public void P(FRQ signer, string password, byte hashAlgorithm, string userId)
        {
            if (!(signer != null && signer.L()))
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            signer.EnsureNotRevoked(0L);
            int first;
            int end;
            var target = new GrowableByteBuffer();
            target.m(userId);
            // "*" certifies every user id of this key. Any other value must match one user id
            // through `IndexOfUserId`, or 508 is thrown.
            if (target.Sc("*"))
            {
                first = 0;
                end = W.v();
            }
            else
            {
                first = IndexOfUserId(userId);
                if (first <= -1)
                {
                    throw new CodedException(508, "No user id, should not happen!");
                }
                end = first + 1;
            }
            signer.EnsureNotRevoked(0L);
            var signingKey = (FFg)signer.FindKey("*", false, true);
            if (signingKey == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            for (int i = first; i < end; i++)
            {
                var certifiedUserId = (FRj)W.r(i);
                var signature = new FFS();
                // Each selected user id gets a new type-16 signature from the signer's signing key
                // over this key's primary packet and the user-id packet. It is stored with
                // `D(signature, 2)`, the same store `AddUserIdSignature` uses for signatures not
                // made by this key.
                signature.g(16);
                signature.E(16);
                signature.S(hashAlgorithm);
                signature.y((int)signingKey.u());
                signature.P(signingKey, keyParts.T, password, (FRS)certifiedUserId.N());
                certifiedUserId.D(signature, 2);
            }
        }

        public bool u(FRQ signer, FFS signature, FRS packet)
        {
            // Every failure path returns false instead of throwing: a missing signature, a signer
            // revoked at the signature time, an issuer mismatch, or an exception during
            // verification.
            if (signature == null)
            {
                return false;
            }
            try
            {
                signer.EnsureNotRevoked(signature.aa());
            }
            catch (Exception)
            {
                return false;
            }
            var keyId = new GrowableByteBuffer();
            signer.keyParts.T.X(keyId);
            // The signature's issuer bytes `ab()` are compared with the signer's long id over the
            // id buffer's length. This rejects signatures made by a different key before any
            // verification math runs.
            if (!keyId.X(signature.ab(), keyId.O()))
            {
                return false;
            }
            try
            {
                return signature.v(signer.keyParts.T, keyParts.T, packet);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Passes the primary key packet to every revocation entry, user id and subkey. For
        /// revocation entries this is the same `m` call `OM` makes after importing a revocation.
        /// </summary>
        public void LL()
        {
            for (int i = 0; i < revocations.v(); i++)
            {
                var revocation = (FRa)revocations.r(i);
                revocation.m(keyParts.T);
            }
            for (int i = 0; i < W.v(); i++)
            {
                var userId = (FRj)W.r(i);
                userId.ti(keyParts.T);
            }
            for (int i = 0; i < keyParts.amt.v(); i++)
            {
                var subkey = (FRw)keyParts.amt.r(i);
                subkey.X(keyParts.T);
            }
        }

        public void D(FRQ revoker, string password, string keyId, byte hashAlgorithm, int reason, string description)
        {
            if (IndexOfRevocation() >= 0)
            {
                throw new CodedException(139, "The key is revoked already.");
            }
            // This runs before the null check, so a null revoker fails with a null reference
            // rather than the CodedException below.
            revoker.EnsureNotRevoked(0L);
            if (!(revoker != null && revoker.L()))
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            // When `keyId` is not one of the revoker's own ids, the revoker's short id must appear
            // among this key's revoker entries (`OC`). Otherwise code 140 is thrown.
            if (!revoker.OO(keyId))
            {
                var revokerKeyId = new GrowableByteBuffer();
                revoker.L(revokerKeyId);
                if (!OC(revokerKeyId.i()))
                {
                    throw new CodedException(140, "The secret key is not revoker of target key.");
                }
            }
            var signingKey = (FFg)revoker.FindKey("*", false, true);
            if (signingKey == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            var signature = new FFS();
            // Index 0 means the primary key and gets signature type 32. Index n ≥ 1 means subkey n
            // − 1 and gets type 40. For example, index 2 revokes the second subkey.
            int index = IndexOfKeyId(keyId);
            if (index < 0)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            bool isSubkey = index >= 1;
            signature.g(isSubkey ? 40 : 32);
            signature.E(isSubkey ? 40 : 32);
            signature.S(hashAlgorithm);
            signature.y((int)signingKey.u());
            signature.K(reason);
            signature.D(description);
            FRS revokedKey;
            if (isSubkey)
            {
                var subkey = (FRw)keyParts.amt.r(index - 1);
                revokedKey = subkey.w();
            }
            else
            {
                revokedKey = keyParts.T;
            }
            signature.P(signingKey, keyParts.T, password, revokedKey);
            // A subkey revocation is stored on the subkey itself. A primary revocation becomes a
            // new `FRa` entry tied to the revoker's primary packet, which makes `J()` true from
            // then on.
            if (isSubkey)
            {
                var subkey = (FRw)keyParts.amt.r(index - 1);
                subkey.v(signature);
            }
            else
            {
                var revocation = new FRa();
                revocation.v(revoker.keyParts.T, signature);
                revocation.L(2);
                ListAddProxy.R<object, ArrayList>(revocations, revocation, 516, 615);
            }
        }

        public void w(string keyId, GrowableByteBuffer output)
        {
            int index = IndexOfKeyId(keyId);
            bool isSubkey = index >= 1;
            FRw subkey = null;
            if (isSubkey)
            {
                subkey = (FRw)keyParts.amt.r(index - 1);
            }
            // Export requires a known id. For the primary key it also needs an active revocation;
            // for a subkey, that subkey's `g()` must be true.
            bool canExport = index >= 0 && (isSubkey || J()) && (!isSubkey || subkey.g());
            if (!canExport)
            {
                throw new CodedException(508, "Cannot generate revocation cert, should not happen!");
            }
            bool exportWholeKey = true;
            if (!isSubkey)
            {
                // The last revocation entry decides the output. If its `P()` names this key, only
                // that entry's packet is written. Otherwise the whole key is exported through `v`.
                var revocation = (FRa)revocations.r(revocations.v() - 1);
                exportWholeKey = !OO(revocation.P());
            }
            if (exportWholeKey)
            {
                v(this, output);
            }
            else
            {
                var revocation = (FRa)revocations.r(revocations.v() - 1);
                var packets = new ObjectVector();
                ListAddProxy.R<object, ArrayList>(packets, revocation.H(), 423, 452);
                FFn.r(packets, output);
            }
        }

        public void Q(FRQ signer, string password, byte hashAlgorithm, string revokerFingerprint, bool sensitive)
        {
            if (!(signer != null && signer.L()))
            {
                throw new CodedException(508, "No secret key, should not happen!");
            }
            // The fingerprint must be non-empty and not yet listed. `FgL.WS` turns its text into
            // bytes, which are stored in a type-31 signature over this key's primary packet along
            // with the `sensitive` flag.
            if (FgL.pa(revokerFingerprint))
            {
                throw new CodedException(508, "Revoker is empty, should not happen!");
            }
            if (OC(revokerFingerprint))
            {
                throw new CodedException(508, "Revoker already exist, should not happen!");
            }
            signer.EnsureNotRevoked(0L);
            var signingKey = (FFg)signer.FindKey("*", false, true);
            if (signingKey == null)
            {
                throw new CodedException(128, FgL.pH(128));
            }
            var signature = new FFS();
            var fingerprint = new GrowableByteBuffer();
            FgL.WS(revokerFingerprint, fingerprint);
            signature.g(31);
            signature.E(31);
            signature.S(hashAlgorithm);
            signature.y((int)signingKey.u());
            signature.r(fingerprint.w(), fingerprint.O());
            signature.a(sensitive);
            signature.O(false);
            signature.w(signingKey, password, keyParts.T);
            var revoker = new FRa();
            // The new revoker entry is appended to `revocations`. Because `E(GrowableByteBuffer)`
            // reports entries whose `g()` is false, it will appear in that list when its `g()` is
            // false.
            revoker.v(keyParts.T, signature);
            revoker.L(2);
            ListAddProxy.R<object, ArrayList>(revocations, revoker, 733, 702);
        }

        public bool OC(string fingerprint)
        {
            // An empty fingerprint never matches. Otherwise every entry's `C()` is checked,
            // whether it is a revocation or a revoker entry.
            if (FgL.pa(fingerprint))
            {
                return false;
            }
            var revoker = new GrowableByteBuffer();
            for (int i = 0; i < revocations.v(); i++)
            {
                var revocation = (FRa)revocations.r(i);
                revoker.m(revocation.C());
                if (revoker.Sj(fingerprint))
                {
                    return true;
                }
            }
            return false;
        }

        public void OM(FRQ revocationCertificate)
        {
            // Only the first active revocation of the certificate is imported. The certificate is
            // expected to carry no primary key, so `E()` is true for it.
            int index = revocationCertificate.IndexOfRevocation();
            if (index < 0)
            {
                throw new CodedException(508, "Not revocation cert key, should not happen!");
            }
            var source = (FRa)revocationCertificate.revocations.r(index);
            var revocation = new FRa();
            // The empty entry is appended before `v` fills it. For a secret key, a public-only
            // `FFR` copy of the primary packet is attached instead of the `FFg` itself.
            ListAddProxy.R<object, ArrayList>(revocations, revocation, 846, 813);
            if (L())
            {
                var publicKey = new FFR();
                publicKey.P(((FRS)keyParts.T).v(), keyParts.T.zx());
                revocation.v(publicKey, source.H());
            }
            else
            {
                revocation.v(keyParts.T, source.H());
            }
            revocation.m(keyParts.T);
        }

        public void Ot(FRQ target)
        {
            ObjectVector targetRevocations = target.Ln();
            // Afterwards the target's revocation list gets every entry of this key. Each entry is
            // added by reference, not cloned.
            RXH.a<ArrayList>(targetRevocations, 446, 450);
            for (int i = 0; i < revocations.v(); i++)
            {
                ListAddProxy.R<object, ArrayList>(targetRevocations, (FRa)revocations.r(i), 281, 378);
            }
            ObjectVector targetSubkeys = target.w();
            // Subkeys are paired by position. The target must hold at least as many subkeys as
            // this key.
            for (int i = 0; i < keyParts.amt.v(); i++)
            {
                var subkey = (FRw)keyParts.amt.r(i);
                subkey.y((FRw)targetSubkeys.r(i));
            }
        }

        private int IndexOfRevocation()
        {
            // Returns the position of the first entry with `g()` true, or -1 if none. Several
            // methods rely on this, so the earliest such entry governs the key's revoked state and
            // reason.
            for (int i = 0; i < revocations.v(); i++)
            {
                var revocation = (FRa)revocations.r(i);
                if (revocation.g())
                {
                    return i;
                }
            }
            return -1;
        }

        private void AddUserId(string userId, FFg signingKey, string password, int keyFlags, byte hashAlgorithm, int expiration)
        {
            // Bit 2 of the flags must be set before a self-signature is made. `F` clears only bits
            // 4 and 8, so this still holds when the requested flags include 2.
            if ((keyFlags & 2) == 0)
            {
                throw new CodedException(508, "The key cannot be used to signature, should not happen!");
            }
            EnsureNotRevoked(0L);
            var userIdPacket = new FRC();
            userIdPacket.K(userId);
            var entry = new FRj();
            entry.P(userIdPacket);
            var signature = new FFS();
            // The user id gets a type-19 signature carrying the flags, hash algorithm, expiration
            // and signer algorithm, computed over the user-id packet. `r(signature, 2)` stores it
            // as a self-signature, the same store `AddUserIdSignature` uses when the issuer
            // matches the primary key.
            signature.g(19);
            signature.E(19);
            signature.i(keyFlags);
            signature.S(hashAlgorithm);
            signature.N(expiration);
            signature.y((int)signingKey.u());
            signature.w(signingKey, password, userIdPacket);
            entry.r(signature, 2);
            ListAddProxy.R<object, ArrayList>(W, entry, 382, 285);
        }

        private bool IsKeyUsable(int algorithm, int keyFlags, bool forEncryption, bool forSigning)
        {
            // Callers pass -1 when no flags are present, so 0 or negative flags fall back to the
            // algorithm check. With flags 2, for example, encryption is refused because neither
            // bit 4 nor bit 8 is set.
            if (keyFlags > 0)
            {
                if (forEncryption && (keyFlags & 4) == 0 && (keyFlags & 8) == 0)
                {
                    return false;
                }
                if (forSigning && (keyFlags & 2) == 0)
                {
                    return false;
                }
            }
            else
            {
                // Without flags, algorithms 17 and 3 are refused for encryption, and 16 and 2 for
                // signing. Any other algorithm passes both tests.
                if (forEncryption && (algorithm == 17 || algorithm == 3))
                {
                    return false;
                }
                if (forSigning && (algorithm == 16 || algorithm == 2))
                {
                    return false;
                }
            }
            return true;
        }

        private FFR FindKey(string keyId, bool forEncryption, bool forSigning)
        {
            var id = new GrowableByteBuffer();
            id.m(keyId);
            // An empty id or "*" means "first usable key". Order matters: the primary key wins
            // whenever it qualifies, and only then are subkeys tried in load order.
            if (!(id.O() > 0 && !id.Sc("*")))
            {
                var primaryUserId = (FRj)W.r(0);
                if (IsKeyUsable((int)keyParts.T.u(), primaryUserId.S() ? primaryUserId.J() : -1, forEncryption, forSigning))
                {
                    return keyParts.T;
                }
                for (int i = 0; i < keyParts.amt.v(); i++)
                {
                    var subkey = (FRw)keyParts.amt.r(i);
                    // Subkeys with `g()` true are skipped. Their own flags are used only when
                    // `Q()` reports they have them.
                    if (!subkey.g() && IsKeyUsable(subkey.K(), subkey.Q() ? subkey.C() : -1, forEncryption, forSigning))
                    {
                        return (FFR)subkey.w();
                    }
                }
            }
            else
            {
                // A user-id match selects the primary key (index 0). Otherwise the text is tried
                // as a key id. A subkey id that is not usable yields null rather than falling back
                // to another key.
                int index = Oh(keyId) ? 0 : -1;
                if (index <= -1)
                {
                    index = IndexOfKeyId(keyId);
                }
                if (index == 0)
                {
                    var primaryUserId = (FRj)W.r(0);
                    if (IsKeyUsable((int)keyParts.T.u(), primaryUserId.S() ? primaryUserId.J() : -1, forEncryption, forSigning))
                    {
                        return keyParts.T;
                    }
                }
                else if (index > 0)
                {
                    var subkey = (FRw)keyParts.amt.r(index - 1);
                    if (!subkey.g() && IsKeyUsable(subkey.K(), subkey.Q() ? subkey.C() : -1, forEncryption, forSigning))
                    {
                        return (FFR)subkey.w();
                    }
                }
            }
            return null;
        }

        private void EnsureNotRevoked(long time)
        {
            if (!J())
            {
                return;
            }
            int reason = D();
            bool revoked;
            // A time of 0 or any reason other than 1 or 3 means revoked. For reasons 1 and 3, the
            // revocation entry's `X(time)` decides. For example, reason 3 with `X` returning true
            // lets the call go on.
            if (time == 0L || reason != 1 && reason != 3)
            {
                revoked = true;
            }
            else
            {
                var revocation = (FRa)revocations.r(IndexOfRevocation());
                revoked = !revocation.X(time);
            }
            if (revoked)
            {
                throw new CodedException(139, "The key is revoked.");
            }
        }

        private void AddSubkey(FRw subkey, FFg signingKey, string password, int keyFlags, byte hashAlgorithm, int expiration)
        {
            // The subkey gets a type-24 signature over its own key packet, carrying the flags,
            // hash, expiration and algorithm. It is attached with `D` before the subkey is
            // appended.
            var signature = new FFS();
            signature.g(24);
            signature.E(24);
            signature.i(keyFlags);
            signature.S(hashAlgorithm);
            signature.N(expiration);
            signature.y((int)signingKey.u());
            signature.w(signingKey, password, subkey.w());
            subkey.D(signature);
            ListAddProxy.R<object, ArrayList>(keyParts.amt, subkey, 924, 1023);
        }

        private void BuildUserIdText(bool rebuild)
        {
            // Rebuilds only when forced or when the cache is still empty. With no user ids both
            // caches stay empty, so each later call rebuilds again.
            if (!rebuild && keyParts.x.O() > 0)
            {
                return;
            }
            keyParts.x.D();
            otherUserIds.D();
            if (W.v() <= 0)
            {
                return;
            }
            // A single user id becomes the primary text and `otherUserIds` stays empty.
            if (W.v() == 1)
            {
                var onlyUserId = (FRj)W.r(0);
                keyParts.x.m(onlyUserId.u());
                return;
            }
            FRj primary = null;
            // The scan starts at 0, so every entry, including the first, is considered.
            for (int i = 0; i < W.v(); i++)
            {
                var userId = (FRj)W.r(i);
                // The first entry starts as primary. A later entry replaces it whenever
                // `userId.r(primary)` returns true, so the last entry that beats the current
                // choice wins.
                if (primary == null || userId.r(primary))
                {
                    primary = userId;
                }
            }
            if (primary == null)
            {
                return;
            }
            keyParts.x.m(primary.u());
            for (int i = 0; i < W.v(); i++)
            {
                var userId = (FRj)W.r(i);
                // `ReferenceEquals` skips only the chosen entry itself, so another entry with
                // identical text still appears in the secondary list.
                if (ReferenceEquals(userId, primary))
                {
                    continue;
                }
                if (otherUserIds.O() > 0)
                {
                    otherUserIds.S(", ");
                }
                otherUserIds.S(userId.u());
            }
        }

        private int IndexOfUserId(string userId)
        {
            // An empty id never matches. `FRQ.FindKey` relies on this to fall through to the
            // key-id search.
            if (FgL.pa(userId))
            {
                return -1;
            }
            var bracketed = new GrowableByteBuffer();
            bracketed.SD('<');
            bracketed.S(userId);
            bracketed.SD('>');
            var text = new GrowableByteBuffer();
            text.m(userId);
            // The bracketed form is tried only when `So` finds "@" past position 0. For example,
            // "a@b" then also matches an entry "Name <a@b>", where "<a@b>" starts at position 5.
            bool isEmail = text.So("@") > 0;
            for (int i = 0; i < W.v(); i++)
            {
                var entry = (FRj)W.r(i);
                text.m(entry.u());
                if (text.Sv(userId))
                {
                    return i;
                }
                if (isEmail && text.So(bracketed.i()) > 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private int IndexOfKeyId(string keyId)
        {
            if (FgL.pa(keyId))
            {
                return -1;
            }
            var shortId = new GrowableByteBuffer();
            // The primary key is matched on both its short form from `L` and its long form from
            // `B`. Subkeys are compared on their `u()` and `N()` values, and return their 1-based
            // position.
            L(shortId);
            var longId = new GrowableByteBuffer();
            B(longId);
            if (shortId.SW(keyId) || longId.SW(keyId))
            {
                return 0;
            }
            for (int i = 0; i < keyParts.amt.v(); i++)
            {
                var subkey = (FRw)keyParts.amt.r(i);
                shortId.m(subkey.u());
                longId.m(subkey.N());
                if (shortId.SW(keyId) || longId.SW(keyId))
                {
                    return i + 1;
                }
            }
            return -1;
        }

        private void AddSubkeySignature(FFS signature)
        {
            int type = signature.L();
            // Only types 24, 25, 40 and 32 are attached here; any other type is dropped silently.
            // The signature always belongs to the most recently loaded subkey.
            if (type != 24 && type != 25 && type != 40 && type != 32)
            {
                return;
            }
            if (keyParts.T == null)
            {
                throw new CodedException(119, "Missing Primary key packet.");
            }
            if (keyParts.amt.v() <= 0)
            {
                throw new CodedException(119, "Missing User Id packet.");
            }
            var subkey = (FRw)keyParts.amt.r(keyParts.amt.v() - 1);
            // Types 24 and 25 go to the subkey through `D`, and types 40 and 32 through `v`, the
            // same call `D(FRQ, …)` uses for subkey revocations.
            if (signature.L() == 24 || signature.L() == 25)
            {
                subkey.D(signature);
            }
            else
            {
                subkey.v(signature);
            }
        }

        private void AddUserIdSignature(FFS signature)
        {
            // Only types 16 to 19 are kept; others are dropped silently. The signature attaches to
            // the most recent user id.
            if (!(signature.L() >= 16 && signature.L() <= 19))
            {
                return;
            }
            if (keyParts.T == null)
            {
                throw new CodedException(119, "Missing Primary key packet.");
            }
            if (W.v() <= 0)
            {
                throw new CodedException(119, "Missing User Id packet.");
            }
            var userId = (FRj)W.r(W.v() - 1);
            var keyId = new GrowableByteBuffer();
            keyParts.T.X(keyId);
            // When the first 8 bytes of the issuer match the primary key's long id, the signature
            // is stored as a self-signature with `r`. Otherwise it goes to `D`.
            if (keyId.X(signature.ab(), 8))
            {
                userId.r(signature, 0);
            }
            else
            {
                userId.D(signature, 0);
            }
        }

        public static void f(byte[] data, int length, ObjectVector keys, bool continueOnError, Fpv log)
        {
            if (data == null || length <= 0)
            {
                return;
            }
            var packets = new ObjectVector();
            FFn.v(packets, data, length);
            if (packets.v() <= 0)
            {
                return;
            }
            int state = StateKey;
            FRQ key = null;
            var error = new GrowableByteBuffer();
            for (int i = 0; i < packets.v(); i++)
            {
                var packet = (FRS)packets.r(i);
                // Packets with `u()` 12 are skipped in every state.
                if (packet.u() == 12)
                {
                    continue;
                }
                try
                {
                    switch (state)
                    {
                        case StateKey:
                            // Starting a new key flushes the previous one into `keys`. A key is
                            // therefore only added once the next block begins, or at the end of
                            // the input.
                            if (key != null)
                            {
                                ListAddProxy.R<object, ArrayList>(keys, key, 667, 760);
                            }
                            key = new FRQ();
                            if (packet.u() == 6 || packet.u() == 5)
                            {
                                // Type 6 builds a public `FFR` and type 5 a secret `FFg`. That
                                // secret type is what `L()` checks for.
                                FFR keyPacket = packet.u() == 6 ? new FFR() : new FFg();
                                key.keyParts.T = keyPacket;
                                key.keyParts.T.P(packet.v(), packet.O());
                                state = StateKeySignature;
                            }
                            else if (packet.u() == 2)
                            {
                                state = StateRevocationCertificate;
                                // A signature where a key should start begins a revocation
                                // certificate. `i--` makes the loop feed the same packet again to
                                // the revocation state.
                                i--;
                            }
                            else
                            {
                                error.m("Invalid key data. Unexpected packet type.");
                                if (!continueOnError)
                                {
                                    throw new CodedException(117, error.i());
                                }
                            }
                            break;
                        case StateKeySignature:
                        case StateRevocationCertificate:
                            // In `StateKeySignature` any number of signatures directly after the
                            // primary key become revocation entries. In
                            // `StateRevocationCertificate` only one is taken before moving on to
                            // `StateSubkey`.
                            if (packet.u() == 2)
                            {
                                var revocation = new FRa();
                                revocation.v(key.keyParts.T, (FFS)packet);
                                ListAddProxy.R<object, ArrayList>(key.revocations, revocation, 495, 396);
                                if (state == StateRevocationCertificate)
                                {
                                    state = StateSubkey;
                                }
                            }
                            else
                            {
                                state = StateUserId;
                                // Every state change that uses `i--` reprocesses the current
                                // packet under the new state instead of consuming it.
                                i--;
                            }
                            break;
                        case StateUserId:
                        case StateUserIdSignature:
                            // A user-id packet opens a new user id. Signatures after it attach to
                            // it, and the first user id is mandatory.
                            if (packet.u() == 13)
                            {
                                var userId = new FRj();
                                userId.P((FRC)packet);
                                ListAddProxy.R<object, ArrayList>(key.W, userId, 861, 830);
                                state = StateUserIdSignature;
                            }
                            else if (state != StateUserId && packet.u() == 2)
                            {
                                key.AddUserIdSignature((FFS)packet);
                            }
                            else if (state == StateUserId)
                            {
                                error.m("Invalid key data. Expected User Id packet.");
                                if (!continueOnError)
                                {
                                    throw new CodedException(117, error.i());
                                }
                            }
                            else
                            {
                                state = StateUserAttribute;
                                i--;
                            }
                            break;
                        case StateUserAttribute:
                            // User-attribute packets collect into `userAttributes`. A following
                            // user id switches back to the user-id states, and anything else moves
                            // on to subkeys.
                            if (packet.u() == 17)
                            {
                                var attribute = new FRY();
                                attribute.i((FRZ)packet);
                                ListAddProxy.R<object, ArrayList>(key.userAttributes, attribute, 981, 950);
                            }
                            else if (packet.u() == 2)
                            {
                                // This assumes a user attribute came first. A signature here with
                                // none before it makes r(-1) fail, which is not an CodedException and so is
                                // not caught below.
                                var attribute = (FRY)key.userAttributes.r(key.userAttributes.v() - 1);
                                attribute.Q((FFS)packet);
                            }
                            else if (packet.u() == 13)
                            {
                                state = StateUserIdSignature;
                                i--;
                            }
                            else
                            {
                                state = StateSubkey;
                                i--;
                            }
                            break;
                        case StateSubkey:
                            // Types 14 and 7 add subkeys, and signatures attach to the latest one.
                            // Any other packet ends this key, and `StateKey` starts the next.
                            if (packet.u() == 14 || packet.u() == 7)
                            {
                                var subkey = new FRw();
                                subkey.S((FFR)packet);
                                ListAddProxy.R<object, ArrayList>(key.keyParts.amt, subkey, 836, 807);
                            }
                            else if (packet.u() == 2)
                            {
                                key.AddSubkeySignature((FFS)packet);
                            }
                            else
                            {
                                state = StateKey;
                                i--;
                            }
                            break;
                    }
                }
                catch (CodedException ex)
                {
                    if (!continueOnError)
                    {
                        throw;
                    }
                    // With `continueOnError` the message is kept, and the recovery block below
                    // handles the rest of this key.
                    error.S(ex.B());
                }
                if (continueOnError && error.O() > 0)
                {
                    // Recovery skips ahead to the next packet of type 6 or 5. The final `i--` lets
                    // the loop's increment land on it. If no such packet remains, the loop ends
                    // with the broken key still in `key`, and it is reported after the loop.
                    i++;
                    while (i < packets.v())
                    {
                        var next = (FRS)packets.r(i);
                        if (next.u() == 6 || next.u() == 5)
                        {
                            i--;
                            break;
                        }
                        i++;
                    }
                    if (i != packets.v())
                    {
                        // The broken key is logged and dropped instead of being flushed into
                        // `keys` when the next key starts.
                        ReportLoadError(key, error.i(), log);
                        key = null;
                    }
                    state = StateKey;
                    error.D();
                }
            }
            // Keys stopped in `StateKey` or `StateKeySignature`, for example a primary key with
            // nothing after it, are rejected. Rejection means a logged error or code 117.
            if (key != null && state >= StateUserId)
            {
                // Only this last key is added with keys.Add. Earlier keys go through ListAddProxy.R when
                // the next key starts.
                keys.Add(key);
            }
            else if (continueOnError)
            {
                ReportLoadError(key, "Invalid key data.", log);
            }
            else
            {
                throw new CodedException(117, "Invalid key data.");
            }
        }

        public static void v(FRQ key, GrowableByteBuffer output)
        {
            var packets = new ObjectVector();
            // Validation is always on here, so a key without a primary packet or user id throws
            // before anything is written.
            r(key, true, packets);
            FFn.r(packets, output);
        }

        public static void O(ObjectVector keys, GrowableByteBuffer output)
        {
            // A null or empty list writes nothing. Otherwise all keys go into one packet list and
            // are written with a single `FFn.r` call.
            if (keys == null || keys.v() <= 0)
            {
                return;
            }
            var packets = new ObjectVector();
            for (int i = 0; i < keys.v(); i++)
            {
                r((FRQ)keys.r(i), true, packets);
            }
            FFn.r(packets, output);
        }

        public static void r(FRQ key, bool validate, ObjectVector packets)
        {
            // Packets are appended in this order: primary key, revocation entries, each user id
            // with its signatures, each attribute with its signatures, and each subkey with its
            // signatures. When validation fails, packets already appended stay in the caller's
            // list.
            if (validate && key.keyParts.T == null)
            {
                throw new CodedException(118, "Invalid key structure. Key must has primary key packet.");
            }
            ListAddProxy.R<object, ArrayList>(packets, key.keyParts.T, 875, 776);
            for (int i = 0; i < key.revocations.v(); i++)
            {
                var revocation = (FRa)key.revocations.r(i);
                ListAddProxy.R<object, ArrayList>(packets, revocation.H(), 445, 478);
            }
            // The user-id check runs after the revocations are appended. With `validate` false,
            // revocation-certificate entries without a primary key can still be flattened.
            if (validate && key.W.v() <= 0)
            {
                throw new CodedException(118, "Invalid key structure. Key must has one user id packet at least.");
            }
            for (int i = 0; i < key.W.v(); i++)
            {
                var userId = (FRj)key.W.r(i);
                ListAddProxy.R<object, ArrayList>(packets, userId.N(), 636, 543);
                userId.y(packets);
            }
            for (int i = 0; i < key.userAttributes.v(); i++)
            {
                var attribute = (FRY)key.userAttributes.r(i);
                ListAddProxy.R<object, ArrayList>(packets, attribute.P(), 681, 714);
                attribute.u(packets);
            }
            for (int i = 0; i < key.keyParts.amt.v(); i++)
            {
                var subkey = (FRw)key.keyParts.amt.r(i);
                ListAddProxy.R<object, ArrayList>(packets, subkey.w(), 393, 490);
                subkey.T(packets);
            }
        }

        public static FRQ F(string userId, string password, int keyFlags, byte hashAlgorithm, byte protectionAlgorithm, byte publicKeyAlgorithm, int keySize, int subkeySize, int expiration, bool version3)
        {
            var key = new FRQ();
            var secretKey = new FFg();
            key.keyParts.T = secretKey;
            var keyMaterial = FgL.S((int)publicKeyAlgorithm, keySize);
            secretKey.zk(keyMaterial);
            secretKey.T(protectionAlgorithm);
            secretKey.m(version3 ? 3 : 4);
            // For version 3 the expiration is stored on the key packet through `a`. Version 4 keys
            // carry it only in the signatures made below.
            if (version3)
            {
                ((FFR)secretKey).a(FgL.N(expiration));
            }
            secretKey.w(password);
            // For algorithm 17 with encryption bits requested, the primary key keeps every flag
            // except 4 and 8 (`-13`). A new subkey of algorithm 16 and size `subkeySize` gets only
            // bits 4 and 8 (`& 12`). For example, flags 15 give the user id 3 and the subkey 12.
            if (publicKeyAlgorithm == 17 && ((keyFlags & 4) != 0 || (keyFlags & 8) != 0))
            {
                key.AddUserId(userId, secretKey, password, keyFlags & -13, hashAlgorithm, expiration);
                var subkeyPacket = new FFd();
                var subkey = new FRw();
                keyMaterial = FgL.S(16, subkeySize);
                subkeyPacket.zk(keyMaterial);
                subkeyPacket.i(16);
                subkeyPacket.w(password);
                subkey.S(subkeyPacket);
                key.AddSubkey(subkey, secretKey, password, keyFlags & 12, hashAlgorithm, expiration);
            }
            else
            {
                key.AddUserId(userId, secretKey, password, keyFlags, hashAlgorithm, expiration);
            }
            return key;
        }

        private static void ReportLoadError(FRQ key, string reason, Fpv log)
        {
            var keyId = new GrowableByteBuffer();
            var message = new GrowableByteBuffer();
            if (key != null && !key.E())
            {
                // Getting the key id is best-effort; any exception leaves `keyId` empty, and the
                // message is logged without it.
                try
                {
                    key.B(keyId);
                }
                catch (Exception)
                {
                }
            }
            message.m("Failed to load key. ");
            message.S(reason);
            if (keyId.O() > 0)
            {
                message.S(" Key Id: ");
                message.y(keyId.i(), keyId.O());
            }
            // The log receives the text and its length. The message is the fixed prefix, the
            // reason, and " Key Id: …" when an id was found.
            log.S(message.i(), message.O());
        }
    }
}
