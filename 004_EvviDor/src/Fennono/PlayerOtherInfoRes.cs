/*
 * Carries the reply to a query for another player's profile and converts it to and from the
 * Protocol Buffers binary format. Result reports the outcome through the nested EResult enum, and
 * the remaining fields hold the profile data, the like and follow flags and the like and follow
 * counts. WriteTo and CalculateSize walk the fields in number order and skip every field left at
 * its default, so the two must change together. Parser builds an empty instance and fills it
 * through MergeFrom(CodedInputStream). MergeFrom(PlayerOtherInfoRes) overlays only the fields
 * another instance sets and appends its photos.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

namespace Fennono {

  /// <summary>查询其他玩家信息的应答</summary>
  public sealed partial class PlayerOtherInfoRes : pb::IMessage<PlayerOtherInfoRes> {
    /// <summary>
    /// Shared parser whose factory gives each parse a fresh empty reply to fill through
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<PlayerOtherInfoRes> _parser = new pb::MessageParser<PlayerOtherInfoRes>(() => new PlayerOtherInfoRes());
    public static pb::MessageParser<PlayerOtherInfoRes> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Picks this message's descriptor by its position in the file descriptor's message list; the
      // index must match this message's place there, or reflection and the JSON output of ToString
      // would describe a different message.
      get { return global::Fennono.FennonoReflection.Descriptor.MessageTypes[23]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayerOtherInfoRes() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayerOtherInfoRes(PlayerOtherInfoRes other) : this() {
      // Scalars and immutable strings are copied directly; only the photo list needs Clone so that
      // the two instances do not share one list.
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
      photoList_ = other.photoList_.Clone();
      isLike_ = other.isLike_;
      isFollow_ = other.isFollow_;
      like_ = other.like_;
      follow_ = other.follow_;
    }

    public PlayerOtherInfoRes Clone() {
      return new PlayerOtherInfoRes(this);
    }

    #region Nested types
    /// <summary>Container for nested types declared in the PlayerOtherInfoRes message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      /// <summary>
      /// Succeed is 0, the enum default, so a successful reply carries no field 1 on the wire, and
      /// a reader that finds no result field sees Succeed. UnknowError is -1, and as a negative
      /// int32 it is written as a ten-byte varint.
      /// </summary>
      public enum EResult {
        [pbr::OriginalName("Succeed")] Succeed = 0,
        /// <summary>玩家不存在</summary>
        [pbr::OriginalName("PlayerNotExist")] PlayerNotExist = 1,
        /// <summary>未知错误</summary>
        [pbr::OriginalName("UnknowError")] UnknowError = -1,
      }

    }
    #endregion

    #region Fields
    /// <summary>Field number for the "result" field.</summary>
    public const int ResultFieldNumber = 1;
    /// <summary>
    /// Defaults to 0, which is Succeed, until a reply sets another outcome.
    /// </summary>
    private global::Fennono.PlayerOtherInfoRes.Types.EResult result_ = 0;
    /// <summary>对象结果</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Fennono.PlayerOtherInfoRes.Types.EResult Result {
      get { return result_; }
      set {
        result_ = value;
      }
    }

    /// <summary>Field number for the "playerId" field.</summary>
    public const int PlayerIdFieldNumber = 2;
    private int playerId_;
    /// <summary>查询对象ID</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PlayerId {
      get { return playerId_; }
      set {
        playerId_ = value;
      }
    }

    /// <summary>Field number for the "nickName" field.</summary>
    public const int NickNameFieldNumber = 3;
    /// <summary>
    /// Starts empty rather than null so that the Length checks elsewhere never meet null; this
    /// setter, and those of Head and Signature, throw ArgumentNullException on null.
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
    public const int HeadFieldNumber = 4;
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
    public const int GenderFieldNumber = 5;
    private int gender_;
    /// <summary>0无性別、1男、2女</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Gender {
      get { return gender_; }
      set {
        gender_ = value;
      }
    }

    /// <summary>Field number for the "score" field.</summary>
    public const int ScoreFieldNumber = 6;
    private int score_;
    /// <summary>积分</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Score {
      get { return score_; }
      set {
        score_ = value;
      }
    }

    /// <summary>Field number for the "province" field.</summary>
    public const int ProvinceFieldNumber = 7;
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
    public const int CityFieldNumber = 8;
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
    public const int AgeFieldNumber = 9;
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
    public const int StarsFieldNumber = 10;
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
    public const int SignatureFieldNumber = 11;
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
    public const int PhotoListFieldNumber = 12;
    /// <summary>
    /// Codec for field 12 with tag 98, which is (12 &lt;&lt; 3) | 2 for length-delimited data; each
    /// URL becomes its own tagged entry.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_photoList_codec
        = pb::FieldCodec.ForString(98);
    /// <summary>
    /// Exposed only through a getter, so callers edit the list in place, and copying and merging
    /// use Clone and Add.
    /// </summary>
    private readonly pbc::RepeatedField<string> photoList_ = new pbc::RepeatedField<string>();
    /// <summary>相册url列表</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> PhotoList {
      get { return photoList_; }
    }

    /// <summary>Field number for the "isLike" field.</summary>
    public const int IsLikeFieldNumber = 13;
    /// <summary>
    /// False is the default, so only true is ever written, and a reply without this field reads as
    /// false; the same holds for isFollow_.
    /// </summary>
    private bool isLike_;
    /// <summary>是否点赞</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsLike {
      get { return isLike_; }
      set {
        isLike_ = value;
      }
    }

    /// <summary>Field number for the "isFollow" field.</summary>
    public const int IsFollowFieldNumber = 14;
    private bool isFollow_;
    /// <summary>是否关注</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsFollow {
      get { return isFollow_; }
      set {
        isFollow_ = value;
      }
    }

    /// <summary>Field number for the "like" field.</summary>
    public const int LikeFieldNumber = 15;
    private int like_;
    /// <summary>获取到的点赞数</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Like {
      get { return like_; }
      set {
        like_ = value;
      }
    }

    /// <summary>Field number for the "follow" field.</summary>
    public const int FollowFieldNumber = 16;
    private int follow_;
    /// <summary>关注数</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Follow {
      get { return follow_; }
      set {
        follow_ = value;
      }
    }
    #endregion

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as PlayerOtherInfoRes);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PlayerOtherInfoRes other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares all sixteen fields by value; photo lists must hold the same URLs in the same
      // order to match.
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
      if(!photoList_.Equals(other.photoList_)) return false;
      if (IsLike != other.IsLike) return false;
      if (IsFollow != other.IsFollow) return false;
      if (Like != other.Like) return false;
      if (Follow != other.Follow) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default fields, so replies that Equals treats as equal
      // always hash alike; XOR also means two equal non-default values can cancel each other out.
      int hash = 1;
      if (Result != 0) hash ^= Result.GetHashCode();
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
      hash ^= photoList_.GetHashCode();
      if (IsLike != false) hash ^= IsLike.GetHashCode();
      if (IsFollow != false) hash ^= IsFollow.GetHashCode();
      if (Like != 0) hash ^= Like.GetHashCode();
      if (Follow != 0) hash ^= Follow.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON text for logs and debugging, not the binary format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteEnum sign-extends negative values, so Result set to UnknowError (-1) emits tag 8
      // followed by ten value bytes.
      if (Result != 0) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Result);
      }
      if (PlayerId != 0) {
        // Field numbers differ from the edit request, where PlayerId is field 1; here it is field
        // 2, giving tag 16 = (2 << 3) | 0.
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
      // Writes one tag-98 entry per URL, or nothing for an empty list.
      photoList_.WriteTo(output, _repeated_photoList_codec);
      if (IsLike != false) {
        // Tag 104 is (13 << 3) | 0; a bool is written as a one-byte varint.
        output.WriteRawTag(104);
        output.WriteBool(IsLike);
      }
      if (IsFollow != false) {
        output.WriteRawTag(112);
        output.WriteBool(IsFollow);
      }
      if (Like != 0) {
        output.WriteRawTag(120);
        output.WriteInt32(Like);
      }
      if (Follow != 0) {
        // Field 16 gives tag (16 << 3) | 0 = 128, which takes two varint bytes: 128, carrying
        // seven zero bits with the continuation bit set, then 1.
        output.WriteRawTag(128, 1);
        output.WriteInt32(Follow);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must total exactly what WriteTo emits; fields 1 to 15 cost one tag byte plus the size of
      // their value.
      int size = 0;
      if (Result != 0) {
        // For UnknowError this adds 1 + 10 = 11 bytes because of the sign-extended varint.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Result);
      }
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
      if (IsLike != false) {
        // One tag byte plus one value byte, since true encodes as the single byte 1.
        size += 1 + 1;
      }
      if (IsFollow != false) {
        size += 1 + 1;
      }
      if (Like != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Like);
      }
      if (Follow != 0) {
        // 2 rather than 1 because tag 128 needs two bytes; for example, Follow 5 adds 2 + 1 = 3
        // bytes.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(Follow);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PlayerOtherInfoRes other) {
      // A null source leaves this reply unchanged.
      if (other == null) {
        return;
      }
      // Only a non-Succeed result overwrites, so merging can never reset Result back to Succeed.
      if (other.Result != 0) {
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
      // Adds the other reply's photos after the current ones instead of replacing them, so
      // repeated merges duplicate URLs.
      photoList_.Add(other.photoList_);
      // A true flag is copied but a false one is ignored, so merging can never turn a flag off;
      // zero counts are likewise not copied.
      if (other.IsLike != false) {
        IsLike = other.IsLike;
      }
      if (other.IsFollow != false) {
        IsFollow = other.IsFollow;
      }
      if (other.Like != 0) {
        Like = other.Like;
      }
      if (other.Follow != 0) {
        Follow = other.Follow;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Reads tags until ReadTag returns 0 at the end of the input; for a scalar field seen twice,
      // the later value wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unknown tags, and known fields arriving with an unexpected wire type, are skipped
            // instead of failing the parse.
            input.SkipLastField();
            break;
          case 8: {
            // Stored directly, so an int outside EResult is kept as that raw number rather than
            // mapped to UnknowError.
            result_ = (global::Fennono.PlayerOtherInfoRes.Types.EResult) input.ReadEnum();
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
            // Each tag-98 entry appends one URL in arrival order.
            photoList_.AddEntriesFrom(input, _repeated_photoList_codec);
            break;
          }
          case 104: {
            IsLike = input.ReadBool();
            break;
          }
          case 112: {
            IsFollow = input.ReadBool();
            break;
          }
          case 120: {
            Like = input.ReadInt32();
            break;
          }
          // ReadTag returns the decoded varint, so the two bytes written for Follow arrive here as
          // the single value 128.
          case 128: {
            Follow = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
