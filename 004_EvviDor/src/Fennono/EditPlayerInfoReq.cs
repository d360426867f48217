/*
 * Holds a request to edit a player's profile and converts it to and from the Protocol Buffers
 * binary format. Callers set the scalar fields through properties and fill PhotoList in place.
 * WriteTo and CalculateSize walk the fields in field-number order and skip every field still at
 * zero or empty, so the two must stay in step. Parsing goes through Parser, which creates an empty
 * instance and feeds the input to MergeFrom(CodedInputStream). MergeFrom(EditPlayerInfoReq)
 * combines two instances by overwriting only the fields the other message sets and appending its
 * photos.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

namespace Fennono {

  /// <summary>编辑玩家信息请求 服务端返回PlayerOtherInfo</summary>
  public sealed partial class EditPlayerInfoReq : pb::IMessage<EditPlayerInfoReq> {
    /// <summary>
    /// Shared parser whose factory supplies a fresh empty message for each parse, which is then
    /// filled through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<EditPlayerInfoReq> _parser = new pb::MessageParser<EditPlayerInfoReq>(() => new EditPlayerInfoReq());
    public static pb::MessageParser<EditPlayerInfoReq> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Looks up this message's descriptor by its position in the file descriptor's message list,
      // so the index must match where this message sits in that list; reflection and the JSON
      // output of ToString depend on it.
      get { return global::Fennono.FennonoReflection.Descriptor.MessageTypes[24]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public EditPlayerInfoReq() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public EditPlayerInfoReq(EditPlayerInfoReq other) : this() {
      // Strings are immutable, so copying references is enough; the photo list is cloned below so
      // that the copy and the source can be changed independently.
      playerId_ = other.playerId_;
      nickName_ = other.nickName_;
      head_ = other.head_;
      gender_ = other.gender_;
      province_ = other.province_;
      city_ = other.city_;
      age_ = other.age_;
      stars_ = other.stars_;
      signature_ = other.signature_;
      photoList_ = other.photoList_.Clone();
      infoAuth_ = other.infoAuth_;
    }

    public EditPlayerInfoReq Clone() {
      return new EditPlayerInfoReq(this);
    }

    #region Fields
    /// <summary>Field number for the "playerId" field.</summary>
    public const int PlayerIdFieldNumber = 1;
    private int playerId_;
    /// <summary>玩家ID</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PlayerId {
      get { return playerId_; }
      set {
        playerId_ = value;
      }
    }

    /// <summary>Field number for the "nickName" field.</summary>
    public const int NickNameFieldNumber = 2;
    /// <summary>
    /// Starts empty rather than null so that the Length checks in WriteTo, CalculateSize, MergeFrom
    /// and GetHashCode never meet null; the setter keeps it that way by throwing
    /// ArgumentNullException on null, as do the Head and Signature setters.
    /// </summary>
    private string nickName_ = "";
    /// <summary>昵称</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string NickName {
      get { return nickName_; }
      set {
        nickName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "head" field.</summary>
    public const int HeadFieldNumber = 3;
    private string head_ = "";
    /// <summary>头像url</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Head {
      get { return head_; }
      set {
        head_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "gender" field.</summary>
    public const int GenderFieldNumber = 4;
    private int gender_;
    /// <summary>0无性別、1男、2女</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Gender {
      get { return gender_; }
      set {
        gender_ = value;
      }
    }

    /// <summary>Field number for the "province" field.</summary>
    public const int ProvinceFieldNumber = 5;
    private int province_;
    /// <summary>省</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Province {
      get { return province_; }
      set {
        province_ = value;
      }
    }

    /// <summary>Field number for the "city" field.</summary>
    public const int CityFieldNumber = 6;
    private int city_;
    /// <summary>市</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int City {
      get { return city_; }
      set {
        city_ = value;
      }
    }

    /// <summary>Field number for the "age" field.</summary>
    public const int AgeFieldNumber = 7;
    private int age_;
    /// <summary>年龄</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Age {
      get { return age_; }
      set {
        age_ = value;
      }
    }

    /// <summary>Field number for the "stars" field.</summary>
    public const int StarsFieldNumber = 8;
    private int stars_;
    /// <summary>星级</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Stars {
      get { return stars_; }
      set {
        stars_ = value;
      }
    }

    /// <summary>Field number for the "signature" field.</summary>
    public const int SignatureFieldNumber = 9;
    private string signature_ = "";
    /// <summary>签名</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Signature {
      get { return signature_; }
      set {
        signature_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "photoList" field.</summary>
    public const int PhotoListFieldNumber = 10;
    /// <summary>
    /// Codec for field 10 with tag 82, which is (10 &lt;&lt; 3) | 2, where wire type 2 marks
    /// length-delimited data; each URL is written as its own tagged entry.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_photoList_codec
        = pb::FieldCodec.ForString(82);
    /// <summary>
    /// Readonly with no setter: callers add or remove URLs on the returned list, and the copy
    /// constructor and MergeFrom go through Clone and Add instead of reassigning it.
    /// </summary>
    private readonly pbc::RepeatedField<string> photoList_ = new pbc::RepeatedField<string>();
    /// <summary>相册url列表</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> PhotoList {
      get { return photoList_; }
    }

    /// <summary>Field number for the "infoAuth" field.</summary>
    public const int InfoAuthFieldNumber = 11;
    /// <summary>
    /// Zero is the enum default, so a request that leaves InfoAuth unset sends nothing for field
    /// 11.
    /// </summary>
    private global::Fennono.EInfoAuth infoAuth_ = 0;
    /// <summary>可选 为自己认证  社区认证方式</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Fennono.EInfoAuth InfoAuth {
      get { return infoAuth_; }
      set {
        infoAuth_ = value;
      }
    }
    #endregion

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as EditPlayerInfoReq);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(EditPlayerInfoReq other) {
      // Compares every field by value; the photo lists are compared element by element in order,
      // so the same URLs in a different order make the messages unequal.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PlayerId != other.PlayerId) return false;
      if (NickName != other.NickName) return false;
      if (Head != other.Head) return false;
      if (Gender != other.Gender) return false;
      if (Province != other.Province) return false;
      if (City != other.City) return false;
      if (Age != other.Age) return false;
      if (Stars != other.Stars) return false;
      if (Signature != other.Signature) return false;
      if(!photoList_.Equals(other.photoList_)) return false;
      if (InfoAuth != other.InfoAuth) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only fields that differ from their default, so two messages that
      // Equals treats as equal always produce the same hash.
      int hash = 1;
      if (PlayerId != 0) hash ^= PlayerId.GetHashCode();
      if (NickName.Length != 0) hash ^= NickName.GetHashCode();
      if (Head.Length != 0) hash ^= Head.GetHashCode();
      if (Gender != 0) hash ^= Gender.GetHashCode();
      if (Province != 0) hash ^= Province.GetHashCode();
      if (City != 0) hash ^= City.GetHashCode();
      if (Age != 0) hash ^= Age.GetHashCode();
      if (Stars != 0) hash ^= Stars.GetHashCode();
      if (Signature.Length != 0) hash ^= Signature.GetHashCode();
      hash ^= photoList_.GetHashCode();
      if (InfoAuth != 0) hash ^= InfoAuth.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON for logs and debugging, not as the wire format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Fields at 0 or empty are omitted, so a PlayerId of 0 cannot be told apart on the wire from
      // no PlayerId; a reader gets 0 either way.
      if (PlayerId != 0) {
        // Tag 8 is (1 << 3) | 0, field 1 with the varint wire type; likewise 18 below is (2 << 3)
        // | 2 for the length-delimited nickname.
        output.WriteRawTag(8);
        output.WriteInt32(PlayerId);
      }
      if (NickName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(NickName);
      }
      if (Head.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Head);
      }
      if (Gender != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Gender);
      }
      if (Province != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(Province);
      }
      if (City != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(City);
      }
      if (Age != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(Age);
      }
      if (Stars != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(Stars);
      }
      if (Signature.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(Signature);
      }
      // Writes nothing for an empty list, otherwise one tag-82 entry per URL in list order.
      photoList_.WriteTo(output, _repeated_photoList_codec);
      if (InfoAuth != 0) {
        output.WriteRawTag(88);
        // The enum is written as its underlying int encoded as a varint.
        output.WriteEnum((int) InfoAuth);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must count exactly the bytes WriteTo emits; every field here has a number from 1 to 15, so
      // its tag fits in one byte, hence 1 plus the value size. For example, PlayerId 300 adds 1 +
      // 2 = 3 bytes.
      int size = 0;
      if (PlayerId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PlayerId);
      }
      if (NickName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(NickName);
      }
      if (Head.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Head);
      }
      if (Gender != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Gender);
      }
      if (Province != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Province);
      }
      if (City != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(City);
      }
      if (Age != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Age);
      }
      if (Stars != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Stars);
      }
      if (Signature.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Signature);
      }
      size += photoList_.CalculateSize(_repeated_photoList_codec);
      if (InfoAuth != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) InfoAuth);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(EditPlayerInfoReq other) {
      // A null source leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so merging can never clear a field back to 0 or empty.
      if (other.PlayerId != 0) {
        PlayerId = other.PlayerId;
      }
      if (other.NickName.Length != 0) {
        NickName = other.NickName;
      }
      if (other.Head.Length != 0) {
        Head = other.Head;
      }
      if (other.Gender != 0) {
        Gender = other.Gender;
      }
      if (other.Province != 0) {
        Province = other.Province;
      }
      if (other.City != 0) {
        City = other.City;
      }
      if (other.Age != 0) {
        Age = other.Age;
      }
      if (other.Stars != 0) {
        Stars = other.Stars;
      }
      if (other.Signature.Length != 0) {
        Signature = other.Signature;
      }
      // Appends the other message's photos after the existing ones instead of replacing them, so
      // merging the same source twice duplicates its URLs.
      photoList_.Add(other.photoList_);
      if (other.InfoAuth != 0) {
        InfoAuth = other.InfoAuth;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; a scalar field that
      // appears more than once keeps its last value.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags that match no case are skipped rather than rejected, including a known field
            // number that arrives with a different wire type.
            input.SkipLastField();
            break;
          case 8: {
            PlayerId = input.ReadInt32();
            break;
          }
          case 18: {
            NickName = input.ReadString();
            break;
          }
          case 26: {
            Head = input.ReadString();
            break;
          }
          case 32: {
            Gender = input.ReadInt32();
            break;
          }
          case 40: {
            Province = input.ReadInt32();
            break;
          }
          case 48: {
            City = input.ReadInt32();
            break;
          }
          case 56: {
            Age = input.ReadInt32();
            break;
          }
          case 64: {
            Stars = input.ReadInt32();
            break;
          }
          case 74: {
            Signature = input.ReadString();
            break;
          }
          case 82: {
            // Each tag-82 entry adds one URL, so entries accumulate in arrival order on top of any
            // URLs already present.
            photoList_.AddEntriesFrom(input, _repeated_photoList_codec);
            break;
          }
          case 88: {
            // Assigned to the field directly; an int with no named EInfoAuth member is still
            // stored as that number.
            infoAuth_ = (global::Fennono.EInfoAuth) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
