/*
 * Wraps block and stream cipher cores in the EncryptionModeBase and DecryptionModeBase classes.
 * Each constructor expands the key or builds starting state once, and each block override then
 * rewrites the shared ago buffer by assigning or mutating it. The 16-byte classes use
 * Asn1Codec.AesCore, the 8-byte classes use BlowfishImpl or Cast5Impl, and the 64-byte classes use
 * ChaCha20Core with a running keystream offset. On the decryption side, CFB and OFB run the core
 * forwards and other modes run it in reverse. The nested IAuthenticatedTransform classes set up
 * GcmMode or AeadEngine state on the first data they see, and they handle the tag in
 * TransformFinalBlock.
 */
using System;
namespace Ciphers
{
internal sealed partial class KeyScheduleCipher : DecryptionModeBase
{
internal KeyScheduleCipher(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv,16,16, mode, padding)
{
X = new uint[64];
bool useDecryptionSchedule;
int rounds = 10;
// Both branches below overwrite this value with the round count that ExpandKey returns.
b.h = rounds;
// CFB and OFB decrypt by running the block cipher forwards, so only those two modes take the
// encryption schedule. EncryptOrDecryptBlock repeats this same test and must stay in step with it.
useDecryptionSchedule = agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB;
if (!useDecryptionSchedule)
{
KeyScheduleCipher encryptTarget = this;
// X takes ExpandKey's second-argument output here, and the third array is discarded; the else
// branch takes the other slot instead.
int encryptRounds = Asn1Codec.AesCore.ExpandKey(key, X, new uint[64]);
encryptTarget.b.h = encryptRounds;
}
else
{
KeyScheduleCipher decryptTarget = this;
int decryptRounds = Asn1Codec.AesCore.ExpandKey(key, new uint[64], X);
decryptTarget.b.h = decryptRounds;
}
agk = true;
agl = true;
}
protected override void EncryptOrDecryptBlock()
{
// This matches the constructor's test, so X always holds the schedule that the chosen call
// expects.
bool useDecryption = agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB;
if (!useDecryption)
{
Asn1Codec.AesCore.EncryptBlock(ago, X, b.h);
}
else
{
Asn1Codec.AesCore.DecryptBlock(ago, X, b.h);
}
}
}
internal partial class TransformHost : AeadAlgorithmBase
{
internal sealed partial class CbcEncryptor : EncryptionModeBase, IAuthenticatedTransform
{
internal CbcEncryptor(byte[] key, byte[] iv, byte[] aad, int tagBits) : base(iv,16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None)
{
// J carries GcmMode state across calls; M is the iv, v.t the aad, and T the tag length in bits,
// which stays 96 until tagBits replaces it below.
J = new GcmState();
M = null;
object noAad = null;
v.t = noAad as byte[];
T = 96;
agk = true;
agl = true;
ags = true;
J.KeySchedule = new uint[64];
M = iv;
Array aadArray = aad;
v.t = (byte[])aadArray;
T = tagBits;
// The expanded key goes into J.KeySchedule and the returned round count into J.Rounds.
J.Rounds = Asn1Codec.AesCore.ExpandKey(key, J.KeySchedule, new uint[64]);
}
/// <summary>
/// The key schedule in J is kept. ApplyCbc reads M and v.t only while J.Phase is not 2, so a new iv
/// or aad matters only before that phase.
/// </summary>
public void SetParameters(byte[] iv, byte[] aad, int tagBits)
{
M = iv;
TransformHost.CbcEncryptor self = this;
System.Array aadArray = aad;
self.v.t = aadArray as byte[];
T = tagBits;
}
protected override void EncryptBlock()
{
ago = ApplyCbc(ago);
}
protected byte[] ApplyCbc(byte[] input)
{
Array output;
object result;
// When J.Phase is not 2, J is reset and then fed M followed by v.t before any payload is
// processed.
bool started = J.Phase == 2;
if (!started)
{
GcmMode.Reset(J);
GcmMode.AbsorbAad(J, M);
GcmMode.EncryptUpdate(J, v.t);
}
output = new byte[input.Length];
// True here, and false in AuthenticatedDecryptor.DecryptBlocks, selects the direction; the result
// goes into a fresh array of the input's length.
GcmMode.ProcessPayload(J, input, output as byte[], true);
result = output as byte[];
return result as byte[];
}
protected byte[] TransformFinalBlockCore(byte[] buffer, int offset, int count)
{
Array output;
object input, tag, result;
// For example, offset 10 and count 8 on a 16-byte buffer gives 18 > 16, which throws.
bool inRange = offset + count <= buffer.Length;
if (!inRange)
{
throw new System.Exception("Offset and length combination goes beyond bounds of array.");
}
output = new byte[count];
input = new byte[count];
ArrayUtil.m(buffer, offset, input as byte[], 0, count);
output = ApplyCbc(input as byte[]);
// The tag has T/8 bytes and the division truncates: 96 bits gives 12 bytes, and 100 bits also
// gives 12.
tag = new byte[T / 8];
GcmMode.ComputeTag(J, tag as byte[]);
J.Tag = tag as byte[];
result = output as byte[];
return result as byte[];
}
public override byte[] TransformFinalBlock(byte[] buffer, int offset, int count)
{
System.Array result = TransformFinalBlockCore(buffer, offset, count);
return result as byte[];
}
/// <summary>
/// J.Tag is set only by TransformFinalBlockCore, so read it after the final block.
/// </summary>
public byte[] GetTag()
{
object tag = J.Tag;
return tag as byte[];
}
public void SetTag(byte[] tag) {}
}
internal sealed partial class AuthenticatedDecryptor : DecryptionModeBase, IAuthenticatedTransform
{
internal AuthenticatedDecryptor(byte[] key, byte[] iv, byte[] aad, byte[] tag) : base(iv,16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None)
{
// S carries GcmMode state; J is the iv, s the aad, and O the expected tag.
S = new GcmState();
J = null;
s = null;
O = null;
agk = true;
agl = true;
ags = true;
S.KeySchedule = new uint[64];
J = iv;
s = aad;
O = tag;
S.Rounds = Asn1Codec.AesCore.ExpandKey(key, S.KeySchedule, new uint[64]);
}
/// <summary>
/// The key schedule in S stays as it is; DecryptBlocks reads the new iv and aad only while S.Phase
/// is not 2.
/// </summary>
public void SetKeyMaterial(byte[] iv, byte[] aad, byte[] tag)
{
J = iv;
s = aad;
O = tag;
}
protected override void EncryptOrDecryptBlock()
{
ago = DecryptBlocks(ago);
}
protected byte[] DecryptBlocks(byte[] input)
{
object output;
Array result;
bool started = S.Phase == 2;
if (!started)
{
GcmMode.Reset(S);
GcmMode.AbsorbAad(S, J);
GcmMode.EncryptUpdate(S, s);
}
output = new byte[input.Length];
// Compared with the call in CbcEncryptor.ApplyCbc, the buffer arguments come in the opposite order
// and the flag is false.
GcmMode.ProcessPayload(S, output as byte[], input, false);
result = (byte[])output;
return result as byte[];
}
protected byte[] DecryptFinalBlock(byte[] buffer, int offset, int count)
{
Array output, input, computedTag;
int index;
object result;
bool valid = offset + count <= buffer.Length;
if (!valid)
{
throw new System.Exception("Offset and length combination goes beyond bounds of array.");
}
// An empty tag is rejected here, before its length is checked; a 13-byte tag, for example, then
// passes the 12-to-16 range.
valid = O.Length > 0;
if (!valid)
{
throw new CodecException("Tag must be specified.");
}
// Only the legal tag sizes, 96 to 128 bits (12 to 16 bytes), are compared.
valid = O.Length >= 96 / 8 && O.Length <= 128 / 8;
if (!valid)
{
throw new CodecException("Tag length is not valid.");
}
input = new byte[count];
ArrayUtil.m(buffer, offset, input as byte[], 0, count);
output = (System.Array)DecryptBlocks(input as byte[]);
// The computed tag is sized from the supplied tag, so a shortened legal tag is checked only over its
// own length.
computedTag = new byte[O.Length];
GcmMode.ComputeTag(S, computedTag as byte[]);
// Every byte is compared, so the time taken does not depend on where the tags first differ. A
// mismatch throws error 2001, and the decrypted bytes are never returned.
int diff = 0;
for (index = 0; index < O.Length; index++)
{
diff |= (computedTag as byte[])[index] ^ O[index];
}
if (diff != 0)
{
throw new CodecException(2001, "Failed to decrypt: invalid cipher/tag.");
}
result = output as byte[];
return result as byte[];
}
public override byte[] TransformFinalBlock(byte[] buffer, int offset, int count)
{
System.Array result = DecryptFinalBlock(buffer, offset, count);
return result as byte[];
}
public byte[] GetTag()
{
object tag = O;
return (byte[])tag;
}
/// <summary>
/// This replaces the expected tag that DecryptFinalBlock compares against.
/// </summary>
public void SetTag(byte[] tag)
{
O = tag;
}
}
}
internal sealed partial class SboxCipher : EncryptionModeBase
{
internal SboxCipher(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv,8, 8, mode, padding)
{
// F gets 18 words and ahn.Words, g, R and m get 256 words each, filled in by the key expansion
// below.
ahn = new OaepParameters.KeyWords();
F = new uint[18];
System.Array sbox;
sbox = new uint[256];
ahn.Words = (uint[])sbox;
g = new uint[256];
this.R = new uint[256];
m = new uint[256];
// The key expands into F and the four 256-word arrays. EncryptBlock must pass them in this same
// order.
BlowfishImpl.T(key, F, ahn.Words, g, this.R, m);
agk = true;
agl = true;
}
protected override void EncryptBlock()
{
// Only the forward routine f is used, with the tables filled in the constructor.
BlowfishImpl.f(ago, F, ahn.Words, g, this.R, m);
}
}
internal sealed partial class SboxCipherB : DecryptionModeBase
{
internal SboxCipherB(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv,8, 8, mode, padding)
{
// This uses the same layout as SboxCipher, stored in I.O, I.V, ahb, q and N; the f and k calls
// pass them in the order the expansion used.
System.Array subkeys;
subkeys = new uint[18];
this.I.O = (uint[])subkeys;
System.Array sbox = new uint[256];
this.I.V = (uint[])sbox;
ahb = new uint[256];
q = new uint[256];
this.N = new uint[256];
BlowfishImpl.T(key, this.I.O, this.I.V, ahb, q, this.N);
agk = true;
agl = true;
}
protected override void EncryptOrDecryptBlock()
{
// CFB and OFB run f forwards; every other mode uses k.
bool useDecryption = agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB;
if (!useDecryption)
{
BlowfishImpl.f(ago, this.I.O, this.I.V, ahb, q, this.N);
}
else
{
BlowfishImpl.k(ago, this.I.O, this.I.V, ahb, q, this.N);
}
}
}
internal sealed partial class HashKeyCipher : EncryptionModeBase
{
internal HashKeyCipher(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv,8, 8, mode, padding)
{
// Key expansion fills B with 16 words and agw with 16 bytes.
B = new uint[16];
agw = new byte[16];
// The count returned by Cast5Impl.b replaces this 16, and EncryptBlock passes it on to J.
int defaultRounds = 16;
this.I.h = defaultRounds;
int rounds = Cast5Impl.b(key, B, agw);
this.I.h = rounds;
agk = true;
agl = true;
}
protected override void EncryptBlock()
{
Cast5Impl.J(ago, B, agw, this.I.h);
}
}
internal sealed partial class SchemaCipher : DecryptionModeBase
{
internal SchemaCipher(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv,8, 8, mode, padding)
{
m = new PpmdDecoder.DataBuffer();
System.Array maskKeys = new uint[16];
m.Table = (uint[])maskKeys;
aht = new byte[16];
this.N = 16;
// The returned round count replaces the 16 stored above, and EncryptOrDecryptBlock passes N to
// both J and W.
this.N = Cast5Impl.b(key, m.Table, aht);
agk = true;
agl = true;
}
protected override void EncryptOrDecryptBlock()
{
// CFB and OFB use J forwards; other modes use W.
bool useDecryption = agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB;
if (!useDecryption)
{
Cast5Impl.J(ago, m.Table, aht, this.N);
}
else
{
Cast5Impl.W(ago, m.Table, aht, this.N);
}
}
}
internal sealed partial class BlockCipher64 : EncryptionModeBase
{
/// <summary>
/// The 64-byte block matches one keystream block, and b is the offset into it.
/// </summary>
internal BlockCipher64(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, long counter) : base(iv,64, 64, mode, padding)
{
ahy = new uint[16];
Y = new uint[16];
agx = new byte[64];
b = 0;
ChaCha20Core.SetupState(ahy, key, iv, counter);
ags = true;
agk = true;
agl = true;
}
protected override void EncryptBlock()
{
// EncryptBytes works from offset b; b then moves on by the bytes processed and wraps at 64, so a
// 100-byte call from 0 leaves b at 36.
ChaCha20Core.EncryptBytes(ago, ahy, Y, agx, b);
b += ago.Length;
b %= 64;
}
}
internal sealed partial class Block64Cipher : DecryptionModeBase
{
internal Block64Cipher(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, long counter) : base(iv,64, 64, mode, padding)
{
M = new uint[16];
s = new uint[16];
T = new byte[64];
F = 0;
ChaCha20Core.SetupState(M, key, iv, counter);
ags = true;
agk = true;
agl = true;
}
/// <summary>
/// Unlike the other decryption classes there is no CFB/OFB test, because the same EncryptBytes call
/// serves every mode, and F wraps at 64 just as b does.
/// </summary>
protected override void EncryptOrDecryptBlock()
{
ChaCha20Core.EncryptBytes(ago, M, s, T, F);
F += ago.Length;
F %= 64;
}
}
internal partial class AeadCipher : AeadAlgorithmBase
{
internal sealed partial class AeadDecryptor : EncryptionModeBase, IAuthenticatedTransform
{
internal AeadDecryptor(byte[] key, byte[] iv, byte[] aad, int tagBits, long counter) : base(iv,16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None)
{
// J holds AeadEngine state; M is the iv, ahz the key, w.M the aad, agy the tag length in bits (128
// until tagBits replaces it), and T the counter.
J = new CipherContext();
M = null;
ahz = null;
System.Array noAad = null;
w.M = (byte[])noAad;
agy = 128;
T = 0L;
agk = true;
agl = true;
ags = true;
M = iv;
ahz = key;
Array aadArray = aad;
w.M = (byte[])aadArray;
agy = tagBits;
T = counter;
}
/// <summary>
/// ProcessCore reads the iv and aad only before it sets J.State to 2, so after the first block only
/// the new tag length takes effect.
/// </summary>
public void SetParameters(byte[] iv, byte[] aad, int tagBits)
{
M = iv;
AeadCipher.AeadDecryptor self = this;
object aadObject = aad;
self.w.M = aadObject as byte[];
agy = tagBits;
}
protected override void EncryptBlock()
{
ago = ProcessCore(ago);
}
protected byte[] ProcessCore(byte[] data)
{
object result;
// On the first call the keystream state is built from the key, iv and counter, the engine is
// initialized and the aad absorbed; setting State to 2 skips this on later calls.
bool started = J.State == 2;
if (!started)
{
ChaCha20Core.SetupState(J.keyWords, ahz, M, T);
AeadEngine.Initialize(J);
AeadEngine.UpdateAad(J, w.M);
J.State = 2;
}
// The same array comes back, so EncryptBlock's ago keeps its identity.
AeadEngine.EncryptUpdate(J, data, true);
result = data;
return result as byte[];
}
protected byte[] TransformWithTag(byte[] buffer, int offset, int count)
{
object output, input, tag, result;
bool inRange = offset + count <= buffer.Length;
if (!inRange)
{
throw new System.Exception("Offset and length combination goes beyond bounds of array.");
}
output = null;
// The input is copied so the caller's buffer is not the array handed to ProcessCore, which returns
// this copy as output.
input = new byte[count];
ArrayUtil.m(buffer, offset, input as byte[], 0, count);
output = ProcessCore(input as byte[]);
// The tag has agy/8 bytes, so 128 bits gives 16; it is stored in J.Nonce, which GetTag returns.
tag = new byte[agy / 8];
AeadEngine.FinalizeTag(J, tag as byte[], true);
J.Nonce = tag as byte[];
result = output as byte[];
return result as byte[];
}
public override byte[] TransformFinalBlock(byte[] buffer, int offset, int count)
{
object result = TransformWithTag(buffer, offset, count);
return result as byte[];
}
public byte[] GetTag()
{
System.Array tag = J.Nonce;
return tag as byte[];
}
public void SetTag(byte[] tag) {}
}
internal sealed partial class AeadEncryptor : DecryptionModeBase, IAuthenticatedTransform
{
internal AeadEncryptor(byte[] key, byte[] iv, byte[] aad, byte[] tag, long counter) : base(iv,16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None)
{
// ahc holds engine state; b is the iv, O the key, t the aad, q the tag, and h the counter. State 0
// makes the first DecryptBlocks call do the setup.
ahc = new CipherContext();
b = null;
O = null;
t = null;
q = null;
this.h = 0L;
agk = true;
agl = true;
ags = true;
b = iv;
O = key;
t = aad;
q = tag;
this.h = counter;
ahc.Nonce = tag;
ahc.State = 0;
}
/// <summary>
/// The key and counter are kept; the new iv and aad are read only before ahc.State becomes 2.
/// </summary>
public void SetKeyMaterial(byte[] iv, byte[] aad, byte[] tag)
{
b = iv;
t = aad;
q = tag;
}
protected override void EncryptOrDecryptBlock()
{
ago = DecryptBlocks(ago);
}
protected byte[] DecryptBlocks(byte[] data)
{
object result;
bool started = ahc.State == 2;
if (!started)
{
ChaCha20Core.SetupState(ahc.keyWords, O, b, this.h);
AeadEngine.Initialize(ahc);
AeadEngine.UpdateAad(ahc, t);
ahc.State = 2;
}
// False selects the direction opposite to AeadDecryptor's call; the data is processed in place and
// returned.
AeadEngine.EncryptUpdate(ahc, data, false);
result = data;
return result as byte[];
}
protected byte[] DecryptFinal(byte[] buffer, int offset, int count)
{
object output;
Array input, result;
bool inRange = offset + count <= buffer.Length;
if (!inRange)
{
throw new System.Exception("Offset and length combination goes beyond bounds of array.");
}
output = null;
input = new byte[count];
ArrayUtil.m(buffer, offset, input as byte[], 0, count);
output = DecryptBlocks((byte[])input);
// The supplied tag q goes to FinalizeTag with false. This method compares nothing itself and
// returns output once FinalizeTag returns, unlike AuthenticatedDecryptor.
AeadEngine.FinalizeTag(ahc, q, false);
result = output as byte[];
return (byte[])result;
}
public override byte[] TransformFinalBlock(byte[] buffer, int offset, int count)
{
System.Array result = DecryptFinal(buffer, offset, count);
return result as byte[];
}
public byte[] GetTag()
{
object tag = q;
return (byte[])tag;
}
/// <summary>
/// This changes q, which DecryptFinal passes to FinalizeTag; ahc.Nonce keeps the tag given to the
/// constructor.
/// </summary>
public void SetTag(byte[] tag)
{
q = tag;
}
}
}
}
