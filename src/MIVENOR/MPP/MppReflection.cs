/*
 * Registers a protobuf file descriptor and defines the TraitData message type with its binary
 * serialization. The static constructor of MppReflection decodes an embedded descriptor, links it
 * to the Timestamp and Common descriptors it depends on, and binds each listed CLR type, parser
 * and property-name list to a message of that file. TraitData looks up its own descriptor by
 * position in that file, so the order of the type list and the message order must agree. A
 * TraitData starts empty and is filled by MergeFrom, from a stream or from another instance.
 * WriteTo writes it back out, and CalculateSize returns the byte count that WriteTo produces.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MIVENOR.MPP {

  /// <summary>Holder for reflection information generated from mpp.proto</summary>
  public static class MppReflection {
    #region Descriptor
    /// <summary>File descriptor for mpp.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor runs before this getter can first return, so the field it reads has
      // already been assigned unless that constructor threw.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, in the static constructor, and not written anywhere else here.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Builds the descriptor once per AppDomain; every Descriptor property of the message classes
    /// reads through this result.
    /// </summary>
    static MppReflection() {
      // The concatenated chunks form one base64 string. Its decoded bytes are the serialized
      // descriptor that FromGeneratedCode parses, so none of the chunks can be edited on its own.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgltcHAucHJvdG8SB21iZy5tcHAaH2dvb2dsZS9wcm90b2J1Zi90aW1lc3Rh",
            "bXAucHJvdG8aDGNvbW1vbi5wcm90byJKCglUcmFpdERhdGESJwoJdHJhaXRf",
            "cmVmGAEgASgLMhQubWJnLmNvbW1vbi5Vbml0eVJlZhIUCgx0cmFpdF9yYXRp",
            "bmcYAiABKA0ihQIKB1BldERhdGESDgoGcGV0X2lkGAEgASgJEi8KEXBsYXll",
            "cl9vYmplY3RfcmVmGAIgASgLMhQubWJnLmNvbW1vbi5Vbml0eVJlZhITCgtp",
            "c19lcXVpcHBlZBgDIAEoCBIUCgxpc19mb2xsb3dpbmcYBCABKAgSDQoFbGV2",
            "ZWwYBSABKA0SGgoScHJvZ3Jlc3Npb25fcG9pbnRzGAYgASgNEhYKDnRpbWVz",
            "X3Jlcm9sbGVkGAcgASgNEiIKBnRyYWl0cxgIIAMoCzISLm1iZy5tcHAuVHJh",
            "aXREYXRhEicKC2Jhc2VfdHJhaXRzGAkgAygLMhIubWJnLm1wcC5UcmFpdERh",
            "dGEiPQoSUGxheWVyUGV0SW52ZW50b3J5EicKDXBldF9kYXRhX2xpc3QYASAD",
            "KAsyEC5tYmcubXBwLlBldERhdGEitQMKD0FjaGlldmVtZW50RGF0YRItCg9h",
            "Y2hpZXZlbWVudF9yZWYYASABKAsyFC5tYmcuY29tbW9uLlVuaXR5UmVmEi4K",
            "CnN0YXJ0X3RpbWUYAiABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1w",
            "EjQKEGxhc3RfdXBkYXRlX3RpbWUYAyABKAsyGi5nb29nbGUucHJvdG9idWYu",
            "VGltZXN0YW1wEi8KC2V4cGlyeV90aW1lGAQgASgLMhouZ29vZ2xlLnByb3Rv",
            "YnVmLlRpbWVzdGFtcBIQCghwcm9ncmVzcxgFIAEoDRINCgVsZXZlbBgGIAEo",
            "DRIaChJsYXN0X2NsYWltZWRfbGV2ZWwYByABKA0SOgoGc3RhdHVzGAggASgO",
            "MioubWJnLm1wcC5BY2hpZXZlbWVudERhdGEuQWNoaWV2ZW1lbnRTdGF0dXMi",
            "YwoRQWNoaWV2ZW1lbnRTdGF0dXMSCwoHVU5LTk9XThAAEgoKBkxPQ0tFRBAB",
            "EgsKB1NUQVJURUQQAhINCglDT01QTEVURUQQAxIMCghSRVdBUkRFRBAEEgsK",
            "B0VYUElSRUQQBSJYCh1QbGF5ZXJBY2hpZXZlbWVudFByb2dyZXNzSW5mbxI3",
            "ChVhY2hpZXZlbWVudF9kYXRhX2xpc3QYASADKAsyGC5tYmcubXBwLkFjaGll",
            "dmVtZW50RGF0YSKJAQoIRnR1ZURhdGESJQoHZnR1ZV9pZBgBIAEoCzIULm1i",
            "Zy5jb21tb24uVW5pdHlSZWYSLAoGc3RhdHVzGAIgASgOMhwubWJnLm1wcC5G",
            "dHVlRGF0YS5GdHVlU3RhdHVzIigKCkZ0dWVTdGF0dXMSCwoHU1RBUlRFRBAA",
            "Eg0KCUNPTVBMRVRFRBABIrsBChZQbGF5ZXJGdHVlUHJvZ3Jlc3NJbmZvEhYK",
            "DmJvYXJkX3RyaWdnZXJzGAEgAygJEhsKE3RyaWdnZXJlZF9hYmlsaXRpZXMY",
            "AiADKAkSHwoXdHJpZ2dlcmVkX21hdGNoX2VmZmVjdHMYAyADKAkSMAoVZnR1",
            "ZV9wcm9ncmVzc2lvbl9kYXRhGAQgAygLMhEubWJnLm1wcC5GdHVlRGF0YRIZ",
            "ChFkaXNhYmxlZF90cmlnZ2VycxgFIAMoCSJOChJJdGVtSW52ZW50b3J5RW50",
            "cnkSJgoIaXRlbV9yZWYYASABKAsyFC5tYmcuY29tbW9uLlVuaXR5UmVmEhAK",
            "CHF1YW50aXR5GAIgASgNIkUKE1BsYXllckl0ZW1JbnZlbnRvcnkSLgoJaXRl",
            "bV9saXN0GAEgAygLMhsubWJnLm1wcC5JdGVtSW52ZW50b3J5RW50cnkigQEK",
            "FlBsYXllckNvbGxlY3RpYmxlc0luZm8SNQoXYWN0aXZlX2NvbGxlY3RpYmxl",
            "X2xpc3QYASADKAsyFC5tYmcuY29tbW9uLlVuaXR5UmVmEjAKDHJlZnJlc2hf",
            "dGltZRgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAiygEKD1Bs",
            "YXllcldvcmxkSW5mbxIZChFjdXJyZW50X3pvbmVfbmFtZRgBIAEoCRIuCgps",
            "YXN0X2xvZ2luGAIgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIv",
            "CgtsYXN0X2xvZ291dBgDIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3Rh",
            "bXASDQoFbGV2ZWwYBCABKA0SIAoIcG9zaXRpb24YBSABKAsyDi5tYmcuY29t",
            "bW9uLlYzEgoKAnhwGAYgASgNIm8KEFJlZGVlbWVkRnJlZUl0ZW0SJgoIaXRl",
            "bV9yZWYYASABKAsyFC5tYmcuY29tbW9uLlVuaXR5UmVmEjMKD3JlZGVtcHRp",
            "b25fdGltZRgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAiWgob",
            "UGxheWVyUmVkZWVtZWRGcmVlSXRlbXNJbmZvEjsKGHJlZGVlbWVkX2ZyZWVf",
            "aXRlbXNfbGlzdBgBIAMoCzIZLm1iZy5tcHAuUmVkZWVtZWRGcmVlSXRlbSKK",
            "AQoJQ2hlc3REYXRhEhAKCGNoZXN0X2lkGAEgASgJEicKCXJld2FyZF9pZBgC",
            "IAEoCzIULm1iZy5jb21tb24uVW5pdHlSZWYSEQoJem9uZV9uYW1lGAMgASgJ",
            "Eg0KBWxldmVsGAQgASgNEiAKCHBvc2l0aW9uGAUgASgLMg4ubWJnLmNvbW1v",
            "bi5WMyJFChZQbGF5ZXJTcGF3bmVkQ2hlc3RJbmZvEisKD2NoZXN0X2RhdGFf",
            "bGlzdBgBIAMoCzISLm1iZy5tcHAuQ2hlc3REYXRhIu0BChJab25lU3Bhd25Q",
            "b2ludERhdGESEQoJem9uZV9uYW1lGAEgASgJEhYKDnNwYXduX3BvaW50X2lk",
            "GAIgASgJEhQKDGRlZmVhdF9jb3VudBgDIAEoDRIzCg9uZXh0X3NwYXduX3Rp",
            "bWUYBCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEjoKBXN0YXRl",
            "GAUgASgOMisubWJnLm1wcC5ab25lU3Bhd25Qb2ludERhdGEuU3Bhd25Qb2lu",
            "dFN0YXRlIiUKD1NwYXduUG9pbnRTdGF0ZRIJCgVFTkVNWRAAEgcKA1BFVBAB",
            "Ik8KFFBsYXllclNwYXduUG9pbnRJbmZvEjcKEnpvbmVfc3Bhd25fZW50cmll",
            "cxgBIAMoCzIbLm1iZy5tcHAuWm9uZVNwYXduUG9pbnREYXRhIsAECg5QbGF5",
            "ZXJTYXZlR2FtZRIUCgx2ZXJzaW9uX2NvZGUYASABKA0SNwoQc3Bhd25fcG9p",
            "bnRfaW5mbxgCIAEoCzIdLm1iZy5tcHAuUGxheWVyU3Bhd25Qb2ludEluZm8S",
            "OwoSc3Bhd25lZF9jaGVzdF9pbmZvGAMgASgLMh8ubWJnLm1wcC5QbGF5ZXJT",
            "cGF3bmVkQ2hlc3RJbmZvEkYKGHJlZGVlbWVkX2ZyZWVfaXRlbXNfaW5mbxgE",
            "IAEoCzIkLm1iZy5tcHAuUGxheWVyUmVkZWVtZWRGcmVlSXRlbXNJbmZvEiwK",
            "CndvcmxkX2luZm8YBSABKAsyGC5tYmcubXBwLlBsYXllcldvcmxkSW5mbxI6",
            "ChFjb2xsZWN0aWJsZXNfaW5mbxgGIAEoCzIfLm1iZy5tcHAuUGxheWVyQ29s",
            "bGVjdGlibGVzSW5mbxI0Cg5pdGVtX2ludmVudG9yeRgHIAEoCzIcLm1iZy5t",
            "cHAuUGxheWVySXRlbUludmVudG9yeRI7ChJmdHVlX3Byb2dyZXNzX2luZm8Y",
            "CCABKAsyHy5tYmcubXBwLlBsYXllckZ0dWVQcm9ncmVzc0luZm8SSQoZYWNo",
            "aWV2ZW1lbnRfcHJvZ3Jlc3NfaW5mbxgJIAEoCzImLm1iZy5tcHAuUGxheWVy",
            "QWNoaWV2ZW1lbnRQcm9ncmVzc0luZm8SMgoNcGV0X2ludmVudG9yeRgKIAEo",
            "CzIbLm1iZy5tcHAuUGxheWVyUGV0SW52ZW50b3J5QgqqAgdNQkcuTVBQYgZw",
            "cm90bzM="));
      // The second argument lists the dependency descriptors that the embedded data refers to.
      // Each GeneratedClrTypeInfo then pairs a CLR type and its parser with the property names of
      // its fields in field order, and nested enum types such as AchievementStatus go in the fifth
      // slot. The null slots mean no oneofs and no nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::MIVENOR.Common.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.TraitData), global::MIVENOR.MPP.TraitData.Parser, new[]{ "TraitRef", "TraitRating" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PetData), global::MIVENOR.MPP.PetData.Parser, new[]{ "PetId", "PlayerObjectRef", "IsEquipped", "IsFollowing", "Level", "ProgressionPoints", "TimesRerolled", "Traits", "BaseTraits" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerPetInventory), global::MIVENOR.MPP.PlayerPetInventory.Parser, new[]{ "PetDataList" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.AchievementData), global::MIVENOR.MPP.AchievementData.Parser, new[]{ "AchievementRef", "StartTime", "LastUpdateTime", "ExpiryTime", "Progress", "Level", "LastClaimedLevel", "Status" }, null, new[]{ typeof(global::MIVENOR.MPP.AchievementData.Types.AchievementStatus) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerAchievementProgressInfo), global::MIVENOR.MPP.PlayerAchievementProgressInfo.Parser, new[]{ "AchievementDataList" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.FtueData), global::MIVENOR.MPP.FtueData.Parser, new[]{ "FtueId", "Status" }, null, new[]{ typeof(global::MIVENOR.MPP.FtueData.Types.FtueStatus) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerFtueProgressInfo), global::MIVENOR.MPP.PlayerFtueProgressInfo.Parser, new[]{ "BoardTriggers", "TriggeredAbilities", "TriggeredMatchEffects", "FtueProgressionData", "DisabledTriggers" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.ItemInventoryEntry), global::MIVENOR.MPP.ItemInventoryEntry.Parser, new[]{ "ItemRef", "Quantity" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerItemInventory), global::MIVENOR.MPP.PlayerItemInventory.Parser, new[]{ "ItemList" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerCollectiblesInfo), global::MIVENOR.MPP.PlayerCollectiblesInfo.Parser, new[]{ "ActiveCollectibleList", "RefreshTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerWorldInfo), global::MIVENOR.MPP.PlayerWorldInfo.Parser, new[]{ "CurrentZoneName", "LastLogin", "LastLogout", "Level", "Position", "Xp" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.RedeemedFreeItem), global::MIVENOR.MPP.RedeemedFreeItem.Parser, new[]{ "ItemRef", "RedemptionTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerRedeemedFreeItemsInfo), global::MIVENOR.MPP.PlayerRedeemedFreeItemsInfo.Parser, new[]{ "RedeemedFreeItemsList" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.ChestData), global::MIVENOR.MPP.ChestData.Parser, new[]{ "ChestId", "RewardId", "ZoneName", "Level", "Position" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerSpawnedChestInfo), global::MIVENOR.MPP.PlayerSpawnedChestInfo.Parser, new[]{ "ChestDataList" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.ZoneSpawnPointData), global::MIVENOR.MPP.ZoneSpawnPointData.Parser, new[]{ "ZoneName", "SpawnPointId", "DefeatCount", "NextSpawnTime", "State" }, null, new[]{ typeof(global::MIVENOR.MPP.ZoneSpawnPointData.Types.SpawnPointState) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerSpawnPointInfo), global::MIVENOR.MPP.PlayerSpawnPointInfo.Parser, new[]{ "ZoneSpawnEntries" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MIVENOR.MPP.PlayerSaveGame), global::MIVENOR.MPP.PlayerSaveGame.Parser, new[]{ "VersionCode", "SpawnPointInfo", "SpawnedChestInfo", "RedeemedFreeItemsInfo", "WorldInfo", "CollectiblesInfo", "ItemInventory", "FtueProgressInfo", "AchievementProgressInfo", "PetInventory" }, null, null, null)
          }));
    }
    #endregion
  }
  #region Messages
  /// <summary>
  /// A message holding an optional UnityRef and an unsigned rating, which is field 1 and field 2 on
  /// the wire.
  /// </summary>
  public sealed class TraitData : pb::IMessage<TraitData> {
    /// <summary>
    /// One shared parser for the type; its factory yields an empty TraitData for each parse to
    /// merge into.
    /// </summary>
    private static readonly pb::MessageParser<TraitData> _parser = new pb::MessageParser<TraitData>(() => new TraitData());
    /// <summary>
    /// Stays null until a tag that this type does not know is read or merged in, so that fields
    /// from a newer schema survive a read-then-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<TraitData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 matches TraitData's position as the first entry in the type list of MppReflection,
      // so inserting a message ahead of it would change this lookup.
      get { return global::MIVENOR.MPP.MppReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TraitData() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TraitData(TraitData other) : this() {
      // The UnityRef is cloned instead of shared, so a later change to the copy's TraitRef leaves
      // the source's TraitRef untouched. The rating is a value type and is simply assigned.
      traitRef_ = other.traitRef_ != null ? other.traitRef_.Clone() : null;
      traitRating_ = other.traitRating_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TraitData Clone() {
      // Delegates to the copy constructor, which gives the same field-by-field copy.
      return new TraitData(this);
    }

    /// <summary>Field number for the "trait_ref" field.</summary>
    public const int TraitRefFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent; WriteTo, CalculateSize and GetHashCode all test this field
    /// for null directly.
    /// </summary>
    private global::MIVENOR.Common.UnityRef traitRef_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::MIVENOR.Common.UnityRef TraitRef {
      get { return traitRef_; }
      set {
        traitRef_ = value;
      }
    }

    /// <summary>Field number for the "trait_rating" field.</summary>
    public const int TraitRatingFieldNumber = 2;
    /// <summary>
    /// Zero is the proto3 default, so a zero rating is treated as unset and is never written.
    /// </summary>
    private uint traitRating_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint TraitRating {
      get { return traitRating_; }
      set {
        traitRating_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // A non-TraitData argument becomes null through the as cast and so compares unequal.
      return Equals(other as TraitData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(TraitData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two null refs as equal and a null against a non-null as unequal,
      // before it calls UnityRef's own Equals.
      if (!object.Equals(TraitRef, other.TraitRef)) return false;
      if (TraitRating != other.TraitRating) return false;
      // Unknown fields take part in equality, so two messages with the same known fields but
      // different unknown data are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the fields that are set, so an empty message hashes to 1 and
      // fields that equal their defaults leave the hash unchanged.
      int hash = 1;
      if (traitRef_ != null) hash ^= TraitRef.GetHashCode();
      if (TraitRating != 0) hash ^= TraitRating.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces a JSON rendering meant for diagnostics, not a format to parse back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // An absent ref writes nothing, so an empty message serializes to zero bytes.
      if (traitRef_ != null) {
        // Tag 10 is (field 1 << 3) | wire type 2, a length-delimited embedded message;
        // WriteMessage emits the length prefix and then the bytes.
        output.WriteRawTag(10);
        output.WriteMessage(TraitRef);
      }
      if (TraitRating != 0) {
        // Tag 16 is (field 2 << 3) | wire type 0, a varint.
        output.WriteRawTag(16);
        output.WriteUInt32(TraitRating);
      }
      if (_unknownFields != null) {
        // Unknown fields are written after the known ones, in the order they were collected.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (traitRef_ != null) {
        // Each tag fits in one byte because it is below 128, hence the added 1. ComputeMessageSize
        // includes the length prefix.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TraitRef);
      }
      if (TraitRating != 0) {
        // For example, a rating of 300 needs a two-byte varint, so the field costs 1 + 2 = 3
        // bytes.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(TraitRating);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(TraitData other) {
      // Merging from null is a no-op instead of an error.
      if (other == null) {
        return;
      }
      // A set ref in other is merged field by field into this instance's ref, which is created
      // first if absent, rather than replacing it.
      if (other.traitRef_ != null) {
        if (traitRef_ == null) {
          TraitRef = new global::MIVENOR.Common.UnityRef();
        }
        TraitRef.MergeFrom(other.TraitRef);
      }
      // A zero rating in other counts as unset and leaves the current rating in place, so
      // MergeFrom cannot reset a rating to zero.
      if (other.TraitRating != 0) {
        TraitRating = other.TraitRating;
      }
      // Combines both unknown-field sets, so data neither side recognizes is kept.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; tags are matched whole,
      // with field number and wire type together.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag other than 10 or 16 is read into _unknownFields instead of being skipped,
            // including a known field number sent with an unexpected wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // Field 1 appearing several times in one stream merges each occurrence into the same
          // UnityRef, following protobuf's rule for repeated singular message fields.
          case 10: {
            if (traitRef_ == null) {
              TraitRef = new global::MIVENOR.Common.UnityRef();
            }
            // Reads the length prefix and then merges exactly that many bytes into TraitRef.
            input.ReadMessage(TraitRef);
            break;
          }
          case 16: {
            // A later occurrence of field 2 overwrites an earlier one, so the last value read is
            // the one kept.
            TraitRating = input.ReadUInt32();
            break;
          }
        }
      }
    }

  }

  #endregion
}

#endregion Designer generated code
