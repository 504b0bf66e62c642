/*
 * Defines PlayerWorldInfo, a protocol buffer message carrying a zone name, login and logout
 * timestamps, a level, a position and an experience count. Scalar fields treat their default
 * value, the empty string or zero, as absent: such a value is not written, sized or hashed, and a
 * default in a merged message never overwrites a set value. Message-typed fields use null for
 * absent and are merged into rather than replaced. The static Parser fills a new instance through
 * MergeFrom(CodedInputStream), which keeps unrecognised fields in _unknownFields for WriteTo to
 * emit again.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MIVENOR.MPP {

  public sealed class PlayerWorldInfo : pb::IMessage<PlayerWorldInfo>
  {
    private static readonly pb::MessageParser<PlayerWorldInfo> _parser = new pb::MessageParser<PlayerWorldInfo>(() => new PlayerWorldInfo());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<PlayerWorldInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by its position in the reflection file's message list; this index
      // must match where PlayerWorldInfo sits in that list.
      get { return global::MIVENOR.MPP.MppReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PlayerWorldInfo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PlayerWorldInfo(PlayerWorldInfo other) : this() {
      // The string is shared rather than copied, which is harmless because strings are immutable.
      // The timestamps and the position are cloned so the copy is independent of the source.
      currentZoneName_ = other.currentZoneName_;
      lastLogin_ = other.lastLogin_ != null ? other.lastLogin_.Clone() : null;
      lastLogout_ = other.lastLogout_ != null ? other.lastLogout_.Clone() : null;
      level_ = other.level_;
      position_ = other.position_ != null ? other.position_.Clone() : null;
      xp_ = other.xp_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PlayerWorldInfo Clone() {
      return new PlayerWorldInfo(this);
    }

    /// <summary>Field number for the "currentZoneName" field.</summary>
    public const int CurrentZoneNameFieldNumber = 1;
    /// <summary>
    /// Starts empty and the setter rejects null, so the field is never null and its Length can be
    /// read without a check.
    /// </summary>
    private string currentZoneName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string CurrentZoneName {
      get { return currentZoneName_; }
      set {
        // CheckNotNull throws ArgumentNullException for a null value instead of storing it.
        currentZoneName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "lastLogin" field.</summary>
    public const int LastLoginFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastLogin_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastLogin {
      get { return lastLogin_; }
      set {
        lastLogin_ = value;
      }
    }

    /// <summary>Field number for the "lastLogout" field.</summary>
    public const int LastLogoutFieldNumber = 3;
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastLogout_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastLogout {
      get { return lastLogout_; }
      set {
        lastLogout_ = value;
      }
    }

    /// <summary>Field number for the "level" field.</summary>
    public const int LevelFieldNumber = 4;
    /// <summary>
    /// Zero counts as unset: a zero Level is not written, and a zero in a merged message leaves the
    /// existing value in place.
    /// </summary>
    private uint level_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public uint Level {
      get { return level_; }
      set {
        level_ = value;
      }
    }

    /// <summary>Field number for the "position" field.</summary>
    public const int PositionFieldNumber = 5;
    private global::MIVENOR.Common.V3 position_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::MIVENOR.Common.V3 Position {
      get { return position_; }
      set {
        position_ = value;
      }
    }

    /// <summary>Field number for the "xp" field.</summary>
    public const int XpFieldNumber = 6;
    private uint xp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public uint Xp {
      get { return xp_; }
      set {
        xp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as PlayerWorldInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(PlayerWorldInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (CurrentZoneName != other.CurrentZoneName) return false;
      if (!object.Equals(LastLogin, other.LastLogin)) return false;
      if (!object.Equals(LastLogout, other.LastLogout)) return false;
      if (Level != other.Level) return false;
      if (!object.Equals(Position, other.Position)) return false;
      if (Xp != other.Xp) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // Default-valued fields are skipped so they leave the hash unchanged, matching WriteTo,
      // which also omits them.
      if (CurrentZoneName.Length != 0) hash ^= CurrentZoneName.GetHashCode();
      if (lastLogin_ != null) hash ^= LastLogin.GetHashCode();
      if (lastLogout_ != null) hash ^= LastLogout.GetHashCode();
      if (Level != 0) hash ^= Level.GetHashCode();
      if (position_ != null) hash ^= Position.GetHashCode();
      if (Xp != 0) hash ^= Xp.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (CurrentZoneName.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(CurrentZoneName);
      }
      if (lastLogin_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(LastLogin);
      }
      if (lastLogout_ != null) {
        // Tag 26 = (3 << 3) | 2, which is field 3, length-delimited.
        output.WriteRawTag(26);
        output.WriteMessage(LastLogout);
      }
      if (Level != 0) {
        // Tag 32 = (4 << 3) | 0, which is field 4 as a varint, written without a length prefix.
        output.WriteRawTag(32);
        output.WriteUInt32(Level);
      }
      if (position_ != null) {
        // Tag 42 = (5 << 3) | 2, a length-delimited nested message.
        output.WriteRawTag(42);
        output.WriteMessage(Position);
      }
      if (Xp != 0) {
        // Tag 48 = (6 << 3) | 0, which is field 6 as a varint.
        output.WriteRawTag(48);
        output.WriteUInt32(Xp);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (CurrentZoneName.Length != 0) {
        // A zone name of five ASCII characters adds 1 tag byte, 1 length byte and 5 data bytes, 7
        // in total.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CurrentZoneName);
      }
      if (lastLogin_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastLogin);
      }
      if (lastLogout_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastLogout);
      }
      if (Level != 0) {
        // A varint carries 7 bits per byte, so Level 100 costs 1 + 1 = 2 bytes and Level 300 costs
        // 1 + 2 = 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Level);
      }
      if (position_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Position);
      }
      if (Xp != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Xp);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(PlayerWorldInfo other) {
      if (other == null) {
        return;
      }
      // An empty name in other counts as unset, so a merge can never clear a non-empty name.
      if (other.CurrentZoneName.Length != 0) {
        CurrentZoneName = other.CurrentZoneName;
      }
      if (other.lastLogin_ != null) {
        // Creates the timestamp only when it is missing, then merges field by field so values
        // unset in other survive.
        if (lastLogin_ == null) {
          LastLogin = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LastLogin.MergeFrom(other.LastLogin);
      }
      if (other.lastLogout_ != null) {
        if (lastLogout_ == null) {
          LastLogout = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LastLogout.MergeFrom(other.LastLogout);
      }
      if (other.Level != 0) {
        Level = other.Level;
      }
      if (other.position_ != null) {
        if (position_ == null) {
          Position = new global::MIVENOR.Common.V3();
        }
        Position.MergeFrom(other.Position);
      }
      if (other.Xp != 0) {
        Xp = other.Xp;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // A later occurrence of a scalar tag overwrites the earlier value, whereas the
            // message-typed cases merge into the existing instance.
            CurrentZoneName = input.ReadString();
            break;
          }
          case 18: {
            if (lastLogin_ == null) {
              LastLogin = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LastLogin);
            break;
          }
          case 26: {
            if (lastLogout_ == null) {
              LastLogout = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LastLogout);
            break;
          }
          case 32: {
            Level = input.ReadUInt32();
            break;
          }
          case 42: {
            if (position_ == null) {
              Position = new global::MIVENOR.Common.V3();
            }
            input.ReadMessage(Position);
            break;
          }
          case 48: {
            Xp = input.ReadUInt32();
            break;
          }
        }
      }
    }
  }
}

#endregion Designer generated code
