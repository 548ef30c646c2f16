using System.IO;

namespace Ralvoro.Interfaces {
  /// <summary>
  /// An object that writes itself to a binary stream and reads itself back in the same order.
  /// </summary>
  public interface ISolvatoSerializableObject {
    void Serialize(BinaryWriter writer);
    void Deserialize(BinaryReader reader);
  }

  /// <summary>
  /// An object whose non-serialized members are rebuilt after Deserialize.
  /// </summary>
  public interface ISolvatoContainsNonSerializableObjects {
    void InitializeNonSerializable();
  }
}
