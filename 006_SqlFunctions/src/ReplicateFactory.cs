/*
 * Create maps a ReplicateKind to a status sink. CS builds a ReplicateGate for the key, REPLICATE
 * throws, and any other kind returns null.
 */
namespace SqlFunctions {

internal sealed class ReplicateFactory {

   internal static StatusSink Create(string c, ReplicateKind e) {
      switch (e) {
         case ReplicateKind.CS: return new ReplicateGate(c);
         case ReplicateKind.REPLICATE: throw new NamedException("NotImplemented", "This feature is not yet implemented.");
         default: return null;
      }
   }
}

}
