/*
 * Defines two protocol buffer messages: RedeemedFreeItem pairs an item reference with a redemption
 * timestamp, and PlayerRedeemedFreeItemsInfo holds an ordered list of those items. Each class
 * writes itself with WriteTo, measures its encoded length with CalculateSize, and is rebuilt from
 * bytes by MergeFrom(CodedInputStream), which the static Parser calls on a fresh instance. The
 * list message decodes and encodes its entries through a static field codec bound to
 * RedeemedFreeItem.Parser, so reading the outer message passes control into the inner message's
 * read loop once per entry. Unrecognised fields are kept in _unknownFields and written back out,
 * so they survive a read-write round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MIVENOR.MPP {

  public sealed class RedeemedFreeItem : pb::IMessage<RedeemedFreeItem>
  {
    /// <summary>
    /// Shared parser whose factory makes a new empty message for each parse; the list codec in
    /// PlayerRedeemedFreeItemsInfo decodes every entry through it.
    /// </summary>
    private static readonly pb::MessageParser<RedeemedFreeItem> _parser = new pb::MessageParser<RedeemedFreeItem>(() => new RedeemedFreeItem());
    /// <summary>
    /// Holds fields whose tags this class does not handle. It stays null until such a field is read
    /// or merged, so the instance calls below test for null before using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<RedeemedFreeItem> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by its position in the reflection file's message list, so this
      // index must match where RedeemedFreeItem sits in that list.
      get { return global::MIVENOR.MPP.MppReflection.Descriptor.MessageTypes[11]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RedeemedFreeItem() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RedeemedFreeItem(RedeemedFreeItem other) : this() {
      // Sub-messages are cloned rather than shared, so editing the copy's ItemRef or
      // RedemptionTime does not touch the source; a null stays null, meaning the field is absent.
      itemRef_ = other.itemRef_ != null ? other.itemRef_.Clone() : null;
      redemptionTime_ = other.redemptionTime_ != null ? other.redemptionTime_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RedeemedFreeItem Clone() {
      return new RedeemedFreeItem(this);
    }

    /// <summary>Field number for the "itemRef" field.</summary>
    public const int ItemRefFieldNumber = 1;
    /// <summary>
    /// Null means unset: WriteTo and CalculateSize skip the field, and both MergeFrom overloads
    /// create it on demand.
    /// </summary>
    private global::MIVENOR.Common.UnityRef itemRef_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::MIVENOR.Common.UnityRef ItemRef {
      get { return itemRef_; }
      set {
        itemRef_ = value;
      }
    }

    /// <summary>Field number for the "redemptionTime" field.</summary>
    public const int RedemptionTimeFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp redemptionTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Google.Protobuf.WellKnownTypes.Timestamp RedemptionTime {
      get { return redemptionTime_; }
      set {
        redemptionTime_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as RedeemedFreeItem);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(RedeemedFreeItem other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals accepts null on either side, so two unset references compare equal, while a
      // set value against an unset one does not.
      if (!object.Equals(ItemRef, other.ItemRef)) return false;
      if (!object.Equals(RedemptionTime, other.RedemptionTime)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the present fields, so an empty message hashes to 1. Equals
      // compares the same fields, so equal messages produce equal hashes.
      int hash = 1;
      if (itemRef_ != null) hash ^= ItemRef.GetHashCode();
      if (redemptionTime_ != null) hash ^= RedemptionTime.GetHashCode();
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
      if (itemRef_ != null) {
        // Tag 10 is field 1 with wire type 2 (length-delimited): (1 << 3) | 2 = 10. WriteMessage
        // then writes a length prefix followed by the nested bytes.
        output.WriteRawTag(10);
        output.WriteMessage(ItemRef);
      }
      if (redemptionTime_ != null) {
        // Tag 18 = (2 << 3) | 2, which is field 2, length-delimited.
        output.WriteRawTag(18);
        output.WriteMessage(RedemptionTime);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (itemRef_ != null) {
        // The 1 is the single tag byte, and ComputeMessageSize adds the varint length prefix to
        // the body. A set Timestamp whose seconds and nanos are both zero has an empty body but
        // still costs 1 + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ItemRef);
      }
      if (redemptionTime_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RedemptionTime);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(RedeemedFreeItem other) {
      if (other == null) {
        return;
      }
      if (other.itemRef_ != null) {
        // An existing sub-message is merged into rather than replaced, so fields left unset in
        // other keep this instance's values.
        if (itemRef_ == null) {
          ItemRef = new global::MIVENOR.Common.UnityRef();
        }
        ItemRef.MergeFrom(other.ItemRef);
      }
      if (other.redemptionTime_ != null) {
        if (redemptionTime_ == null) {
          RedemptionTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        RedemptionTime.MergeFrom(other.RedemptionTime);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. If the same tag appears
      // twice, the second occurrence merges into the sub-message created by the first.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognised tags are stored instead of discarded so that WriteTo can reproduce
            // them.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (itemRef_ == null) {
              ItemRef = new global::MIVENOR.Common.UnityRef();
            }
            input.ReadMessage(ItemRef);
            break;
          }
          case 18: {
            if (redemptionTime_ == null) {
              RedemptionTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(RedemptionTime);
            break;
          }
        }
      }
    }
  }

  public sealed class PlayerRedeemedFreeItemsInfo : pb::IMessage<PlayerRedeemedFreeItemsInfo>
  {
    private static readonly pb::MessageParser<PlayerRedeemedFreeItemsInfo> _parser = new pb::MessageParser<PlayerRedeemedFreeItemsInfo>(() => new PlayerRedeemedFreeItemsInfo());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<PlayerRedeemedFreeItemsInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::MIVENOR.MPP.MppReflection.Descriptor.MessageTypes[12]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PlayerRedeemedFreeItemsInfo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PlayerRedeemedFreeItemsInfo(PlayerRedeemedFreeItemsInfo other) : this() {
      // Google.Protobuf's RepeatedField.Clone also clones message elements, so the copy shares no
      // RedeemedFreeItem with the source.
      redeemedFreeItemsList_ = other.redeemedFreeItemsList_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PlayerRedeemedFreeItemsInfo Clone() {
      return new PlayerRedeemedFreeItemsInfo(this);
    }

    /// <summary>Field number for the "redeemedFreeItemsList" field.</summary>
    public const int RedeemedFreeItemsListFieldNumber = 1;
    /// <summary>
    /// Encodes each list entry as its own field-1 record with tag 10 and decodes each record with
    /// RedeemedFreeItem.Parser. WriteTo, CalculateSize and the read loop all go through this one
    /// codec, so their wire format cannot drift apart.
    /// </summary>
    private static readonly pb::FieldCodec<RedeemedFreeItem> _repeated_redeemedFreeItemsList_codec
        = pb::FieldCodec.ForMessage(10, global::MIVENOR.MPP.RedeemedFreeItem.Parser);
    /// <summary>
    /// Readonly and initialised here, so it is never null. Callers change the list through the
    /// getter but cannot replace it.
    /// </summary>
    private readonly pbc::RepeatedField<global::MIVENOR.MPP.RedeemedFreeItem> redeemedFreeItemsList_ = new pbc::RepeatedField<global::MIVENOR.MPP.RedeemedFreeItem>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pbc::RepeatedField<RedeemedFreeItem> RedeemedFreeItemsList {
      get { return redeemedFreeItemsList_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as PlayerRedeemedFreeItemsInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(PlayerRedeemedFreeItemsInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares entries one by one in order, so the same items in a different order make the
      // messages unequal.
      if(!redeemedFreeItemsList_.Equals(other.redeemedFreeItemsList_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= redeemedFreeItemsList_.GetHashCode();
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
      // Writes nothing for an empty list. Otherwise it writes one tagged, length-prefixed record
      // per entry; two items give two tag-10 records.
      redeemedFreeItemsList_.WriteTo(output, _repeated_redeemedFreeItemsList_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      size += redeemedFreeItemsList_.CalculateSize(_repeated_redeemedFreeItemsList_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(PlayerRedeemedFreeItemsInfo other) {
      if (other == null) {
        return;
      }
      // Appends other's entries after the existing ones without removing duplicates, so merging
      // the same message twice doubles the list.
      redeemedFreeItemsList_.Add(other.redeemedFreeItemsList_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Each tag-10 record adds one entry, so records spread across the stream accumulate in
            // read order.
            redeemedFreeItemsList_.AddEntriesFrom(input, _repeated_redeemedFreeItemsList_codec);
            break;
          }
        }
      }
    }
  }
}

#endregion Designer generated code
