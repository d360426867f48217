/*
 * Holds one response record about a player (a result code, identity, profile text, counters, a
 * list of photo strings, coordinates and an auth flag) and converts it to and from the protobuf
 * binary wire format. Callers read and set values through properties. WriteTo and CalculateSize
 * walk the fields in the same order with the same skip-if-default checks, so the computed size
 * matches the bytes written. Parsing goes through the static Parser or
 * MergeFrom(CodedInputStream), which fills an existing instance tag by tag. Equals, GetHashCode,
 * Clone and MergeFrom(PlayerMyInfoRes) all cover the same seventeen fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Fennono {

  #region Messages
  public sealed partial class PlayerMyInfoRes : pb::IMessage<PlayerMyInfoRes> {
    #region Nested types
    /// <summary>Container for nested types declared in the PlayerMyInfoRes message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      /// <summary>
      /// Succeed is 0, the field's default, so a Result of Succeed is never put on the wire and a
      /// reader that finds no Result field sees Succeed.
      /// </summary>
      public enum EResult {
        [pbr::OriginalName("Succeed")] Succeed = 0,
        [pbr::OriginalName("PlayerNotExist")] PlayerNotExist = 1,
        /// <summary>
        /// A negative enum value is sign-extended to a 64-bit varint, so UnknowError costs ten
        /// bytes after its tag; CalculateSize allows for this through ComputeEnumSize.
        /// </summary>
        [pbr::OriginalName("UnknowError")] UnknowError = -1,
      }
    }
    #endregion

    #region Fields
    public const int ResultFieldNumber = 1;
    /// <summary>
    /// Every backing field starts at its protobuf default (Succeed, 0, empty string, 0.0, None);
    /// WriteTo, GetHashCode and MergeFrom treat exactly these values as absent.
    /// </summary>
    private global::Fennono.PlayerMyInfoRes.Types.EResult result_ = global::Fennono.PlayerMyInfoRes.Types.EResult.Succeed;
    public const int PlayerIdFieldNumber = 2;
    private int playerId_;
    public const int NickNameFieldNumber = 3;
    private string nickName_ = "";
    public const int HeadFieldNumber = 4;
    private string head_ = "";
    public const int GenderFieldNumber = 5;
    private int gender_;
    public const int ScoreFieldNumber = 6;
    private int score_;
    public const int ProvinceFieldNumber = 7;
    private int province_;
    public const int CityFieldNumber = 8;
    private int city_;
    public const int AgeFieldNumber = 9;
    private int age_;
    public const int StarsFieldNumber = 10;
    private int stars_;
    public const int SignatureFieldNumber = 11;
    private string signature_ = "";
    public const int PhotoListFieldNumber = 12;
    /// <summary>
    /// 98 is the wire tag for field 12 with wire type 2 (length-delimited): 12 &lt;&lt; 3 | 2 = 98.
    /// The codec writes and expects this tag before each string in the list.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_photoList_codec
        = pb::FieldCodec.ForString(98);
    /// <summary>
    /// The list is created once and is never replaced except by the copy constructor, so PhotoList
    /// is never null and callers change it in place.
    /// </summary>
    private readonly pbc::RepeatedField<string> photoList_ = new pbc::RepeatedField<string>();
    public const int LikeFieldNumber = 13;
    private int like_;
    public const int FollowFieldNumber = 14;
    private int follow_;
    public const int LongitudeFieldNumber = 15;
    private double longitude_;
    public const int LatitudeFieldNumber = 16;
    private double latitude_;
    public const int InfoAuthFieldNumber = 17;
    /// <summary>
    /// EInfoAuth.None is treated as the default, so it is skipped when writing, hashing and merging
    /// just like the zero values above.
    /// </summary>
    private global::Fennono.EInfoAuth infoAuth_ = global::Fennono.EInfoAuth.None;

    #endregion

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayerMyInfoRes() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayerMyInfoRes(PlayerMyInfoRes other) : this() {
      result_ = other.result_;
      playerId_ = other.playerId_;
      nickName_ = other.nickName_;
      head_ = other.head_;
      gender_ = other.gender_;
      score_ = other.score_;
      province_ = other.province_;
      city_ = other.city_;
      age_ = other.age_;
      stars_ = other.stars_;
      signature_ = other.signature_;
      // Without Clone both messages would share one RepeatedField, and adding a photo to the copy
      // would also add it to the source.
      photoList_ = other.photoList_.Clone();
      like_ = other.like_;
      follow_ = other.follow_;
      longitude_ = other.longitude_;
      latitude_ = other.latitude_;
      infoAuth_ = other.infoAuth_;
    }

    /// <summary>
    /// Shared, stateless parser built from _parser; each parse creates a fresh PlayerMyInfoRes and
    /// merges the input into it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PlayerMyInfoRes> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 21 selects this message's entry in the file-level descriptor list; JsonFormatter and
      // other reflection-based code find field names and types through it.
      get { return global::Fennono.FennonoReflection.Descriptor.MessageTypes[21]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Gives an independent copy through the copy constructor, including a separate photo list.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayerMyInfoRes Clone() {
      return new PlayerMyInfoRes(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Fennono.PlayerMyInfoRes.Types.EResult Result {
      get { return result_; }
      set {
        result_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PlayerId {
      get { return playerId_; }
      set {
        playerId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string NickName {
      get { return nickName_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, so the string fields are never null;
        // GetHashCode, WriteTo and CalculateSize read .Length on them without a null check.
        nickName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Head {
      get { return head_; }
      set {
        head_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Gender {
      get { return gender_; }
      set {
        gender_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Score {
      get { return score_; }
      set {
        score_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Province {
      get { return province_; }
      set {
        province_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int City {
      get { return city_; }
      set {
        city_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Age {
      get { return age_; }
      set {
        age_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Stars {
      get { return stars_; }
      set {
        stars_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Signature {
      get { return signature_; }
      set {
        signature_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> PhotoList {
      // There is no setter; callers add, remove or clear entries on the returned list, and
      // MergeFrom appends to it.
      get { return photoList_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Like {
      get { return like_; }
      set {
        like_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Follow {
      get { return follow_; }
      set {
        follow_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double Longitude {
      get { return longitude_; }
      set {
        longitude_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double Latitude {
      get { return latitude_; }
      set {
        latitude_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Fennono.EInfoAuth InfoAuth {
      get { return infoAuth_; }
      set {
        infoAuth_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as PlayerMyInfoRes);
    }

    /// <summary>
    /// Compares all seventeen fields one by one and returns false at the first difference; a null
    /// argument gives false and the same reference gives true without checking the fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PlayerMyInfoRes other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Result != other.Result) return false;
      if (PlayerId != other.PlayerId) return false;
      if (NickName != other.NickName) return false;
      if (Head != other.Head) return false;
      if (Gender != other.Gender) return false;
      if (Score != other.Score) return false;
      if (Province != other.Province) return false;
      if (City != other.City) return false;
      if (Age != other.Age) return false;
      if (Stars != other.Stars) return false;
      if (Signature != other.Signature) return false;
      // RepeatedField equality compares count and elements in order, so the same photos in a
      // different order make the messages unequal.
      if(!photoList_.Equals(other.photoList_)) return false;
      if (Like != other.Like) return false;
      if (Follow != other.Follow) return false;
      if (Longitude != other.Longitude) return false;
      if (Latitude != other.Latitude) return false;
      if (InfoAuth != other.InfoAuth) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that differs from its default. For example,
      // with only PlayerId = 7 set, the result is 1 ^ 7.GetHashCode() ^ photoList_.GetHashCode().
      // Skipping defaults is harmless because equal messages have equal defaults.
      int hash = 1;
      if (Result != global::Fennono.PlayerMyInfoRes.Types.EResult.Succeed) hash ^= Result.GetHashCode();
      if (PlayerId != 0) hash ^= PlayerId.GetHashCode();
      if (NickName.Length != 0) hash ^= NickName.GetHashCode();
      if (Head.Length != 0) hash ^= Head.GetHashCode();
      if (Gender != 0) hash ^= Gender.GetHashCode();
      if (Score != 0) hash ^= Score.GetHashCode();
      if (Province != 0) hash ^= Province.GetHashCode();
      if (City != 0) hash ^= City.GetHashCode();
      if (Age != 0) hash ^= Age.GetHashCode();
      if (Stars != 0) hash ^= Stars.GetHashCode();
      if (Signature.Length != 0) hash ^= Signature.GetHashCode();
      // The list's hash is mixed in whether or not it is empty, unlike the scalar fields.
      hash ^= photoList_.GetHashCode();
      if (Like != 0) hash ^= Like.GetHashCode();
      if (Follow != 0) hash ^= Follow.GetHashCode();
      if (Longitude != 0D) hash ^= Longitude.GetHashCode();
      if (Latitude != 0D) hash ^= Latitude.GetHashCode();
      if (InfoAuth != global::Fennono.EInfoAuth.None) hash ^= InfoAuth.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON text for logging and debugging, using the descriptor to get
      // field names.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Fields equal to their default (Succeed, 0, "", 0.0, None) are never written. On
      // parsing they come back as that default, so "not sent" and "sent as default" cannot be told
      // apart.
      if (Result != global::Fennono.PlayerMyInfoRes.Types.EResult.Succeed) {
        // Each tag byte is field number << 3 | wire type: 8 = field 1, varint; 16 = field 2; 26 =
        // field 3, length-delimited; and so on. The matching case labels in
        // MergeFrom(CodedInputStream) must use the same values.
        output.WriteRawTag(8);
        output.WriteEnum((int) Result);
      }
      if (PlayerId != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(PlayerId);
      }
      if (NickName.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(NickName);
      }
      if (Head.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Head);
      }
      if (Gender != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(Gender);
      }
      if (Score != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(Score);
      }
      if (Province != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(Province);
      }
      if (City != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(City);
      }
      if (Age != 0) {
        output.WriteRawTag(72);
        output.WriteInt32(Age);
      }
      if (Stars != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(Stars);
      }
      if (Signature.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(Signature);
      }
      // Writes each photo as its own tag-98 entry in list order; an empty list writes nothing.
      photoList_.WriteTo(output, _repeated_photoList_codec);
      if (Like != 0) {
        output.WriteRawTag(104);
        output.WriteInt32(Like);
      }
      if (Follow != 0) {
        output.WriteRawTag(112);
        output.WriteInt32(Follow);
      }
      if (Longitude != 0D) {
        // 121 = 15 << 3 | 1, wire type 1 being a fixed 64-bit value, so the double takes exactly 8
        // bytes after the tag.
        output.WriteRawTag(121);
        output.WriteDouble(Longitude);
      }
      if (Latitude != 0D) {
        // Field 16 gives tag 16 << 3 | 1 = 129, which does not fit in one varint byte and is
        // written as the two bytes 129, 1.
        output.WriteRawTag(129, 1);
        output.WriteDouble(Latitude);
      }
      if (InfoAuth != global::Fennono.EInfoAuth.None) {
        // Field 17, varint: 17 << 3 = 136, written as the two varint bytes 136, 1.
        output.WriteRawTag(136, 1);
        output.WriteEnum((int) InfoAuth);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must produce exactly the number of bytes WriteTo emits, so any change to a field's
      // condition or encoding has to be made in both methods.
      int size = 0;
      if (Result != global::Fennono.PlayerMyInfoRes.Types.EResult.Succeed) {
        // 1 is the one-byte tag. For UnknowError (-1) ComputeEnumSize gives 10, so this adds 11.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Result);
      }
      if (PlayerId != 0) {
        // Example: PlayerId = 300 is a two-byte varint, so this adds 1 + 2 = 3; a negative int32
        // is sign-extended and always takes 10 bytes.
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
      if (Score != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Score);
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
      if (Like != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Like);
      }
      if (Follow != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Follow);
      }
      if (Longitude != 0D) {
        // One tag byte plus a fixed eight-byte double, whatever the value.
        size += 1 + 8;
      }
      if (Latitude != 0D) {
        // Two tag bytes, because field numbers 16 and up need a two-byte varint tag.
        size += 2 + 8;
      }
      if (InfoAuth != global::Fennono.EInfoAuth.None) {
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) InfoAuth);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PlayerMyInfoRes other) {
      if (other == null) {
        return;
      }
      if (other.Result != global::Fennono.PlayerMyInfoRes.Types.EResult.Succeed) {
        Result = other.Result;
      }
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
      if (other.Score != 0) {
        Score = other.Score;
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
      // Photos are appended, not replaced, so merging a message into itself doubles the list.
      photoList_.Add(other.photoList_);
      if (other.Like != 0) {
        Like = other.Like;
      }
      if (other.Follow != 0) {
        Follow = other.Follow;
      }
      if (other.Longitude != 0D) {
        Longitude = other.Longitude;
      }
      if (other.Latitude != 0D) {
        Latitude = other.Latitude;
      }
      if (other.InfoAuth != global::Fennono.EInfoAuth.None) {
        InfoAuth = other.InfoAuth;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; a field that appears more
      // than once is overwritten, and the last value read wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Tags this message does not know are skipped and dropped, so they are not kept for a
            // later WriteTo.
            input.SkipLastField();
            break;
          case 8: {
            // The int is cast without a range check, so an unlisted enum number is kept as a
            // numeric EResult value rather than rejected.
            result_ = (global::Fennono.PlayerMyInfoRes.Types.EResult) input.ReadEnum();
            break;
          }
          case 16: {
            PlayerId = input.ReadInt32();
            break;
          }
          case 26: {
            NickName = input.ReadString();
            break;
          }
          case 34: {
            Head = input.ReadString();
            break;
          }
          case 40: {
            Gender = input.ReadInt32();
            break;
          }
          case 48: {
            Score = input.ReadInt32();
            break;
          }
          case 56: {
            Province = input.ReadInt32();
            break;
          }
          case 64: {
            City = input.ReadInt32();
            break;
          }
          case 72: {
            Age = input.ReadInt32();
            break;
          }
          case 80: {
            Stars = input.ReadInt32();
            break;
          }
          case 90: {
            Signature = input.ReadString();
            break;
          }
          case 98: {
            // Each tag-98 entry appends one string, so the list grows across repeated entries and
            // across repeated MergeFrom calls on the same instance.
            photoList_.AddEntriesFrom(input, _repeated_photoList_codec);
            break;
          }
          case 104: {
            Like = input.ReadInt32();
            break;
          }
          case 112: {
            Follow = input.ReadInt32();
            break;
          }
          case 121: {
            Longitude = input.ReadDouble();
            break;
          }
          // ReadTag returns the decoded varint, so the two wire bytes 129, 1 arrive here as the
          // single value 129.
          case 129: {
            Latitude = input.ReadDouble();
            break;
          }
          case 136: {
            infoAuth_ = (global::Fennono.EInfoAuth) input.ReadEnum();
            break;
          }
        }
      }
    }

    /// <summary>
    /// Declared last but still initialized along with the other static fields before the Parser
    /// property can return it; the factory gives each parse a new empty instance with all defaults
    /// set.
    /// </summary>
    private static readonly pb::MessageParser<PlayerMyInfoRes> _parser = new pb::MessageParser<PlayerMyInfoRes>(() => new PlayerMyInfoRes());
  }

  #endregion

}

#endregion Designer generated code
