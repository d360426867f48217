/*
 * Protocol-buffer message with one int32 field, PlayerId, which MasterServer parses for
 * MsgPlayerOtherInfo and then looks up as an account id. Following proto3 rules, an id of 0 counts
 * as unset: it is not written, not merged and not hashed. Bytes pass through Parser into
 * MergeFrom(CodedInputStream), and go out through CalculateSize and WriteTo.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Fennono {

  #region Messages
  /// <summary>
  ///客户端请求显示其他玩家信息
  /// </summary>
  public sealed partial class PlayerOtherInfoReq : pb::IMessage<PlayerOtherInfoReq> {
    #region Fields
    /// <summary>
    /// Field number 1 with the varint wire type 0 gives the tag (1 &lt;&lt; 3) | 0 = 8, which
    /// WriteTo writes and MergeFrom matches.
    /// </summary>
    public const int PlayerIdFieldNumber = 1;
    private int playerId_;

    /// <summary>
    /// Each parse creates a new instance through this factory and fills it with
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<PlayerOtherInfoReq> _parser = new pb::MessageParser<PlayerOtherInfoReq>(() => new PlayerOtherInfoReq());

    #endregion

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayerOtherInfoReq() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayerOtherInfoReq(PlayerOtherInfoReq other) : this() {
      // With a single int field, this copy is complete, so Clone shares no state with the source.
      playerId_ = other.playerId_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PlayerOtherInfoReq> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // This is index 22 in the same descriptor, the type declared right after PlayerMyInfoRes.
      get { return global::Fennono.FennonoReflection.Descriptor.MessageTypes[22]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayerOtherInfoReq Clone() {
      return new PlayerOtherInfoReq(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PlayerId {
      get { return playerId_; }
      set {
        playerId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // An object that is not a PlayerOtherInfoReq becomes null through the cast and compares
      // unequal.
      return Equals(other as PlayerOtherInfoReq);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PlayerOtherInfoReq other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PlayerId != other.PlayerId) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // The hash starts at 1 and an id of 0 leaves it there, so equal messages always give equal
      // hashes.
      if (PlayerId != 0) hash ^= PlayerId.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // An id of 0 is never sent, so the receiver cannot tell a request for player 0 from one with
      // no id.
      if (PlayerId != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(PlayerId);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (PlayerId != 0) {
        // A positive id costs 1 to 5 bytes, for example 300 takes 2 bytes. A negative id always
        // takes 10 bytes, because int32 is sign-extended to 64 bits.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PlayerId);
      }
      // With an id of 0 this is 0 and WriteTo writes nothing, so the encoded message is empty.
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PlayerOtherInfoReq other) {
      if (other == null) {
        return;
      }
      // A PlayerId of 0 in other is treated as unset and never overwrites the current id.
      if (other.PlayerId != 0) {
        PlayerId = other.PlayerId;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unknown fields are skipped and not kept, so they are lost if the message is sent on
            // again.
            input.SkipLastField();
            break;
          // Field 1 sent with another wire type has a different tag, for example 10, and is
          // skipped above.
          case 8: {
            // If field 1 appears more than once, the last value wins.
            PlayerId = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
