/*
 * Keeps 64-bit values of properties marked with StorableAttribute in scrambled form and refuses
 * them on read if they no longer check out. Set reorders a value's bits, splits it into two 32-bit
 * halves and, using the attribute's key and padding, stores each half as a 64-bit segment with its
 * own checksum; Get runs every step backwards. A read throws DataCorruptException when a checksum
 * or the padding bits woven into a segment do not match, and DataNotFoundException when nothing is
 * stored. Attributes are read by reflection once per manager, name and property and then cached.
 * Iterate and Restore move stored segments out and back in, and Reset drops everything.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// To stop data corruption attack
/// </summary>
public class GenuineManager : Manager<GenuineManager> {

	#region private fields

	/// <summary>
	/// Cache of StorableAttribute per manager, name and property; its setter keeps the first value
	/// written for a key.
	/// </summary>
	protected AttributeRepository attributes;

	/// <summary>
	/// Encoded upper halves keyed by storage name, which is the property name or property#item; an
	/// entry is readable only with a matching entry in upperPartChecksums.
	/// </summary>
	protected Dictionary<string, ulong> upperPartSegments;

	/// <summary>
	/// Encoded lower halves, keyed and paired with lowerPartChecksums the same way.
	/// </summary>
	protected Dictionary<string, ulong> lowerPartSegments;

	/// <summary>
	/// Checksum of the segment stored under the same name in upperPartSegments, rewritten on every
	/// write.
	/// </summary>
	protected Dictionary<string, ulong> upperPartChecksums;

	/// <summary>
	/// Checksum of the segment stored under the same name in lowerPartSegments.
	/// </summary>
	protected Dictionary<string, ulong> lowerPartChecksums;

	/// <summary>
	/// Joins a property name and an item's string in CombinePropertyKey.
	/// </summary>
	protected readonly string COLLECTION_SPARATOR = "#";

	#endregion

	#region consturctor

	public GenuineManager() {
	}

	#endregion

	#region public methods

	/// <summary>
	/// Reads one value stored under the property's own name; throws DataNotFoundException if it was
	/// never set and DataCorruptException if its segments fail checking.
	/// </summary>
	public ulong Get(IManager manager, string property) {
		string name = property;
		StorableAttribute attribute = (StorableAttribute)GetPropertyAttribute(manager, name, property);
		return DereorderData(Decode(name, attribute.key, attribute.padding));
	}

	/// <summary>
	/// Reads one value per index, stored as property#0, property#1 and so on; the list's current
	/// Count decides how many are read, old values are overwritten in place and the same list is
	/// returned.
	/// </summary>
	public List<ulong> Get(IManager manager, string property, List<ulong> data) {
		for(int itr = 0; itr < data.Count; ++itr) {
			string name = CombinePropertyKey(property, itr.ToString());
			StorableAttribute attribute = (StorableAttribute)GetPropertyAttribute(manager, name, property);
			data[itr] = DereorderData(Decode(name, attribute.key, attribute.padding));
		}
		return data;
	}

	/// <summary>
	/// Reads one value per key under property#key using the key's ToString, so keys with equal
	/// strings share one stored entry.
	/// </summary>
	public Dictionary<Key, ulong> Get<Key>(IManager manager, string property, Dictionary<Key, ulong> data) {
		// The loop walks a copy of the keys so it can assign into data as it goes.
		foreach(Key itr in new List<Key>(data.Keys)) {
			string name = CombinePropertyKey(property, itr.ToString());
			StorableAttribute attribute = (StorableAttribute)GetPropertyAttribute(manager, name, property);
			data[itr] = DereorderData(Decode(name, attribute.key, attribute.padding));
		}
		return data;
	}

	/// <summary>
	/// Stores one value under the property's own name, replacing any earlier value.
	/// </summary>
	public void Set(IManager manager, string property, ulong data) {
		string name = property;
		StorableAttribute attribute = (StorableAttribute)GetPropertyAttribute(manager, name, property);
		Encode(name, ReorderData(data), attribute.key, attribute.padding);
	}

	/// <summary>
	/// Stores each element under property#index; entries past the end, left by an earlier and
	/// longer list, stay stored.
	/// </summary>
	public void Set(IManager manager, string property, List<ulong> data) {
		for(int itr = 0; itr < data.Count; ++itr) {
			string name = CombinePropertyKey(property, itr.ToString());
			StorableAttribute attribute = (StorableAttribute)GetPropertyAttribute(manager, name, property);
			Encode(name, ReorderData(data[itr]), attribute.key, attribute.padding);
		}
	}

	/// <summary>
	/// Stores each entry under property#key, with the key turned into a string.
	/// </summary>
	public void Set<Key>(IManager manager, string property, Dictionary<Key, ulong> data) {
		foreach(Key itr in new List<Key>(data.Keys)) {
			string name = CombinePropertyKey(property, itr.ToString());
			StorableAttribute attribute = (StorableAttribute)GetPropertyAttribute(manager, name, property);
			Encode(name, ReorderData(data[itr]), attribute.key, attribute.padding);
		}
	}

	/// <summary>
	/// Returns the property's StorableAttribute, reading it by reflection only on the first call
	/// for this manager, name and property; throws DataNotStorableException if the property has
	/// none. Every name under one property gets the same attribute, and so the same key and
	/// padding.
	/// </summary>
	public Attribute GetPropertyAttribute(IManager manager, string name, string property) {
		AttributeKey attributeKey = new AttributeKey(manager, name, property);
		if(!attributes.Exists(attributeKey)) {
			StorableAttribute attribute = (StorableAttribute)Attribute.GetCustomAttribute(
				manager.GetType().GetProperty(property), typeof(StorableAttribute));
			if(attribute == null) {
				throw new DataNotStorableException();
			}
			attributes[attributeKey] = attribute;
		}
		return attributes[attributeKey];
	}

	/// <summary>
	/// Yields one PropertyTuple per cached attribute, holding the raw segments and checksums in the
	/// form Restore takes back. Each cached name needs entries in all four dictionaries, or the
	/// indexer throws KeyNotFoundException.
	/// </summary>
	public IEnumerable<PropertyTuple> Iterate() {
		foreach(KeyValuePair<AttributeKey, StorableAttribute> itr in attributes) {
			string name = itr.Key.name;
			string property = itr.Key.property;
			ulong padding = itr.Value.padding;
			yield return new PropertyTuple(name, property, padding,
				upperPartSegments[name], upperPartChecksums[name],
				lowerPartSegments[name], lowerPartChecksums[name]);
		}
	}

	/// <summary>
	/// Decodes a saved tuple using the padding it was saved with, then encodes it again using the
	/// attribute's current padding. The tuple's segments are added only for the length of that one
	/// decode and removed again straight after, also when the decode throws.
	/// </summary>
	public void Restore(IManager manager, PropertyTuple tuple) {
		// Only the padding comes from the tuple; the key comes from the current attribute, so it
		// must equal the key the tuple was written with.
		ulong data = 0;

		string name = tuple.name;
		string property = tuple.property;
		ulong padding = tuple.padding;
		ulong upperData = tuple.upperData;
		ulong upperChecksum = tuple.upperChecksum;
		ulong lowerData = tuple.lowerData;
		ulong lowerChecksum = tuple.lowerChecksum;

		AttributeKey attributeKey = new AttributeKey(manager, name, property);
		StorableAttribute attribute = (StorableAttribute)Attribute.GetCustomAttribute(
				manager.GetType().GetProperty(property), typeof(StorableAttribute));
		if(attribute == null) {
			throw new DataNotStorableException();
		}

		attributes[attributeKey] = attribute;
		// Add throws if the name already has a segment, so the name must hold nothing yet, as
		// after Reset.
		upperPartSegments.Add(name, upperData);
		lowerPartSegments.Add(name, lowerData);
		upperPartChecksums.Add(name, upperChecksum);
		lowerPartChecksums.Add(name, lowerChecksum);
		try {
			data = DereorderData(Decode(name, attribute.key, padding));
		} finally {
			lowerPartChecksums.Remove(name);
			upperPartChecksums.Remove(name);
			lowerPartSegments.Remove(name);
			upperPartSegments.Remove(name);
		}

		// Encoding again with the attribute's own padding leaves the value stored just as Set
		// would.
		Encode(name, ReorderData(data), attribute.key, attribute.padding);
	}

	/// <summary>
	/// Stores only entries whose name has no cached attribute yet for this manager; values already
	/// there are kept as they are.
	/// </summary>
	public void Merge<Key>(IManager manager, string property, Dictionary<Key, ulong> data) {
		foreach(KeyValuePair<Key, ulong> itr in data) {
			string name = CombinePropertyKey(property, itr.Key.ToString());
			AttributeKey attributeKey = new AttributeKey(manager, name, property);
			if(!attributes.Exists(attributeKey)) {
				StorableAttribute attribute = (StorableAttribute)Attribute.GetCustomAttribute(
					manager.GetType().GetProperty(property), typeof(StorableAttribute));
				attributes[attributeKey] = attribute;
				Encode(name, ReorderData(itr.Value), attribute.key, attribute.padding);
			}
		}
	}

	/// <summary>
	/// Logs an error when the genuine check is unavailable or reports an altered build, but goes
	/// on; then replaces the cache and all four dictionaries, dropping every stored value.
	/// </summary>
	public override void Reset() {
		if(!Application.genuineCheckAvailable || !Application.genuine) {
			Debug.LogError("The binary is altered!");
		}

		attributes = new AttributeRepository();
		upperPartSegments = new Dictionary<string, ulong>();
		lowerPartSegments = new Dictionary<string, ulong>();
		upperPartChecksums = new Dictionary<string, ulong>();
		lowerPartChecksums = new Dictionary<string, ulong>();
	}

	#endregion

	#region protected methods

	/// <summary>
	/// Example: name "score" and salt "3" give "score#3".
	/// </summary>
	protected string CombinePropertyKey(string name, string salt) {
		return string.Join(COLLECTION_SPARATOR, new string[] { name, salt });
	}

	/// <summary>
	/// Undoes Encode for one name. The lower segment is de-interleaved against the padding's lower
	/// half and then decrypted with the key's lower half; the upper segment is decrypted with the
	/// key's upper half first and de-interleaved afterwards, each the reverse of Encode's order.
	/// Any step can throw through GetLowerPart, GetUpperPart or Deinterleave, and the upper result
	/// goes into bits 32 to 63.
	/// </summary>
	protected ulong Decode(string name, ulong key, ulong padding) {
		ulong orderedKey = ReorderKey(key);
		ulong orderdPadding = ReorderPadding(padding);

		uint padLower = ExtractLowerPart(orderdPadding);
		uint padUpper = ExtractUpperPart(orderdPadding);
		uint keyLower = ExtractLowerPart(orderedKey);
		uint keyUpper = ExtractUpperPart(orderedKey);

		ulong lower = Decrypt(Deinterleave(GetLowerPart(name), padLower), keyLower);
		ulong upper = Deinterleave(Decrypt(GetUpperPart(name), keyUpper), padUpper);

		return lower | (upper << 32);
	}

	protected ulong Encode(string name, ulong data, ulong key, ulong padding) {
		ulong target = data;
		ulong orderedKey = ReorderKey(key);
		ulong orderedPadding = ReorderPadding(padding);

		// padUpper and padLower here come from the reordered key and feed Encrypt, while keyUpper
		// and keyLower come from the reordered padding and feed Interleave, the same pairing
		// Decode uses.
		uint padUpper = ExtractUpperPart(orderedKey);
		uint padLower = ExtractLowerPart(orderedKey);
		uint keyUpper = ExtractUpperPart(orderedPadding);
		uint keyLower = ExtractLowerPart(orderedPadding);

		// The upper half is interleaved first and then encrypted as a 64-bit word; the lower half
		// is encrypted as 32 bits and then interleaved.
		SetUpperPart(name, Encrypt(Interleave(ExtractUpperPart(target), keyUpper), padUpper));
		SetLowerPart(name, Interleave(Encrypt(ExtractLowerPart(target), padLower), keyLower));

		// Returns the input value, not the encoded segments.
		return target;
	}

	/// <summary>
	/// Returns the stored upper segment after checking it against its checksum; throws
	/// DataNotFoundException if either entry is missing and DataCorruptException if they disagree.
	/// </summary>
	protected ulong GetUpperPart(string name) {
		if(upperPartSegments.ContainsKey(name) && upperPartChecksums.ContainsKey(name)) {
			if(Checksum(upperPartSegments[name], upperPartChecksums[name])) {
				return upperPartSegments[name];
			}
			throw new DataCorruptException();
		}
		throw new DataNotFoundException();
	}

	/// <summary>
	/// Same checks as GetUpperPart, for the lower segment.
	/// </summary>
	protected ulong GetLowerPart(string name) {
		if(lowerPartSegments.ContainsKey(name) && lowerPartChecksums.ContainsKey(name)) {
			if(Checksum(lowerPartSegments[name], lowerPartChecksums[name])) {
				return lowerPartSegments[name];
			}
			throw new DataCorruptException();
		}
		throw new DataNotFoundException();
	}

	/// <summary>
	/// Writes the segment and a freshly computed checksum together, so after any write the pair
	/// match.
	/// </summary>
	protected void SetUpperPart(string name, ulong item) {
		ulong checksum = Checksum(item);
		if(upperPartSegments.ContainsKey(name)) {
			upperPartSegments[name] = item;
			upperPartChecksums[name] = checksum;
		}
		else {
			upperPartSegments.Add(name, item);
			upperPartChecksums.Add(name, checksum);
		}
	}

	/// <summary>
	/// Lower-half counterpart of SetUpperPart.
	/// </summary>
	protected void SetLowerPart(string name, ulong item) {
		ulong checksum = Checksum(item);
		if(lowerPartSegments.ContainsKey(name)) {
			lowerPartSegments[name] = item;
			lowerPartChecksums[name] = checksum;
		}
		else {
			lowerPartSegments.Add(name, item);
			lowerPartChecksums.Add(name, checksum);
		}
	}

	/// <summary>
	/// Bits 32 to 63 of x; for example 0x0000000500000007 gives 5.
	/// </summary>
	protected uint ExtractUpperPart(ulong x) {
		return (uint)((x & 0xFFFFFFFF00000000) >> 32);
	}

	/// <summary>
	/// Bits 0 to 31; the same example gives 7.
	/// </summary>
	protected uint ExtractLowerPart(ulong x) {
		return (uint)(x & 0x00000000FFFFFFFF);
	}

	/// <summary>
	/// Moves each bit of the value to another position using fixed masks and shifts; a mask with
	/// several bits moves all of them the same distance. DereorderData moves them back, so Set and
	/// Get must use this pair together.
	/// </summary>
	protected ulong ReorderData(ulong data) {
		unchecked {
			return
				((data & 0x0400000000000000) >> 47) |
				((data & 0x0000400000000000) >> 45) |
				((data & 0x4010000000000000) >> 44) |
				((data & 0x8000000000000000) >> 43) |
				((data & 0x0000800000000000) >> 41) |
				((data & 0x2000000000000000) >> 38) |
				((data & 0x0000000400000000) >> 32) |
				((data & 0x0004000000000000) >> 29) |
				((data & 0x0000000080000000) >> 28) |
				((data & 0x0000008000000000) >> 27) |
				((data & 0x0000020002000000) >> 25) |
				((data & 0x1008000000000000) >> 24) |
				((data & 0x0800000008000000) >> 20) |
				((data & 0x0100080000000000) >> 15) |
				((data & 0x0000000010000000) >> 14) |
				((data & 0x0000000000800000) >> 13) |
				((data & 0x0200000000000000) >> 12) |
				((data & 0x0000000001000000) >>  9) |
				((data & 0x0001000000000200) >>  5) |
				((data & 0x0080040004000000) >>  4) |
				((data & 0x0000000000000100) >>  3) |
				((data & 0x0000100000080800) >>  2) |
				((data & 0x0020004000004000) >>  1) |
				((data & 0x0000000200000000)      ) |
				((data & 0x0000001000000000) <<  4) |
				((data & 0x0040000000000000) <<  5) |
				((data & 0x0000000000200400) <<  9) |
				((data & 0x0002000000000000) << 11) |
				((data & 0x0000000900000000) << 12) |
				((data & 0x0000002000011000) << 13) |
				((data & 0x0000200000000000) << 17) |
				((data & 0x0000010000020000) << 18) |
				((data & 0x0000000000002000) << 19) |
				((data & 0x0000000000000081) << 24) |
				((data & 0x0000000000000002) << 25) |
				((data & 0x0000000020000000) << 27) |
				((data & 0x0000000000000020) << 29) |
				((data & 0x0000000040008000) << 31) |
				((data & 0x0000000000400000) << 33) |
				((data & 0x0000000000100000) << 34) |
				((data & 0x0000000000040000) << 39) |
				((data & 0x000000000000000C) << 46) |
				((data & 0x0000000000000040) << 47) |
				((data & 0x0000000000000010) << 59);
		}
	}

	/// <summary>
	/// Undoes ReorderData bit for bit: each mask picks the positions ReorderData moved bits to and
	/// shifts them back the same distance, e.g. bit 11 returns to bit 58.
	/// </summary>
	protected ulong DereorderData(ulong data) {
		unchecked {
			return
				((data & 0x0000000000000800) << 47) |
				((data & 0x0000000000000002) << 45) |
				((data & 0x0000000000040100) << 44) |
				((data & 0x0000000000100000) << 43) |
				((data & 0x0000000000000040) << 41) |
				((data & 0x0000000000800000) << 38) |
				((data & 0x0000000000000004) << 32) |
				((data & 0x0000000000200000) << 29) |
				((data & 0x0000000000000008) << 28) |
				((data & 0x0000000000001000) << 27) |
				((data & 0x0000000000010001) << 25) |
				((data & 0x0000001008000000) << 24) |
				((data & 0x0000008000000080) << 20) |
				((data & 0x0000020010000000) << 15) |
				((data & 0x0000000000004000) << 14) |
				((data & 0x0000000000000400) << 13) |
				((data & 0x0000200000000000) << 12) |
				((data & 0x0000000000008000) <<  9) |
				((data & 0x0000080000000010) <<  5) |
				((data & 0x0008004000400000) <<  4) |
				((data & 0x0000000000000020) <<  3) |
				((data & 0x0000040000020200) <<  2) |
				((data & 0x0010002000002000) <<  1) |
				((data & 0x0000000200000000)      ) |
				((data & 0x0000010000000000) >>  4) |
				((data & 0x0800000000000000) >>  5) |
				((data & 0x0000000040080000) >>  9) |
				((data & 0x1000000000000000) >> 11) |
				((data & 0x0000900000000000) >> 12) |
				((data & 0x0004000022000000) >> 13) |
				((data & 0x4000000000000000) >> 17) |
				((data & 0x0400000800000000) >> 18) |
				((data & 0x0000000100000000) >> 19) |
				((data & 0x0000000081000000) >> 24) |
				((data & 0x0000000004000000) >> 25) |
				((data & 0x0100000000000000) >> 27) |
				((data & 0x0000000400000000) >> 29) |
				((data & 0x2000400000000000) >> 31) |
				((data & 0x0080000000000000) >> 33) |
				((data & 0x0040000000000000) >> 34) |
				((data & 0x0200000000000000) >> 39) |
				((data & 0x0003000000000000) >> 46) |
				((data & 0x0020000000000000) >> 47) |
				((data & 0x8000000000000000) >> 59);
		}
	}

	/// <summary>
	/// Moves the padding's bits with fixed masks and shifts before Encode and Decode split it into
	/// halves; both apply it to the same padding, so no reverse is needed.
	/// </summary>
	protected ulong ReorderPadding(ulong padding) {
		unchecked {
			return
				((padding & 0x2000000000000000) >> 61) |
				((padding & 0x0100000000000000) >> 48) |
				((padding & 0x0800000000000000) >> 44) |
				((padding & 0x0080000000000000) >> 41) |
				((padding & 0x0004000000000000) >> 40) |
				((padding & 0x1002004000000000) >> 37) |
				((padding & 0x0000800000000000) >> 36) |
				((padding & 0x0008000000000000) >> 32) |
				((padding & 0x0000008000000000) >> 26) |
				((padding & 0x0000000001000000) >> 19) |
				((padding & 0x0400000400000000) >> 18) |
				((padding & 0x00000400001C0000) >> 16) |
				((padding & 0x0000400000200000) >> 14) |
				((padding & 0x0000020000000000) >> 13) |
				((padding & 0x0000000040000000) >> 10) |
				((padding & 0x0000000020000000) >>  8) |
				((padding & 0x4000000000000000) >>  6) |
				((padding & 0x0000000010000000) >>  4) |
				((padding & 0x0020000000000000) >>  3) |
				((padding & 0x8201000000000000) >>  2) |
				((padding & 0x0000200000000080) >>  1) |
				((padding & 0x0010002000400000)      ) |
				((padding & 0x0000000002000000) <<  2) |
				((padding & 0x0000001000000000) <<  5) |
				((padding & 0x0000000080000400) <<  7) |
				((padding & 0x0040000000000000) <<  8) |
				((padding & 0x0000000000000001) <<  9) |
				((padding & 0x0000080800008000) << 10) |
				((padding & 0x0000000004000000) << 13) |
				((padding & 0x0000000000020000) << 14) |
				((padding & 0x0000100000000000) << 15) |
				((padding & 0x0000000000010002) << 17) |
				((padding & 0x0000000000000800) << 18) |
				((padding & 0x0000010000004000) << 20) |
				((padding & 0x0000000008000000) << 21) |
				((padding & 0x0000000100000000) << 22) |
				((padding & 0x0000000000000040) << 24) |
				((padding & 0x0000000000800000) << 26) |
				((padding & 0x0000000200000000) << 30) |
				((padding & 0x0000000000000008) << 32) |
				((padding & 0x0000000000000104) << 34) |
				((padding & 0x0000000000000020) << 38) |
				((padding & 0x0000000000000200) << 42) |
				((padding & 0x0000000000000010) << 43) |
				((padding & 0x0000000000003000) << 45);
		}
	}

	/// <summary>
	/// Same kind of fixed bit move for the key, applied by both Encode and Decode before they take
	/// its halves.
	/// </summary>
	protected ulong ReorderKey(ulong key) {
		unchecked {
			return
				((key & 0x0800000000000000) >> 58) |
				((key & 0x4000000000000000) >> 56) |
				((key & 0x0100000000000000) >> 40) |
				((key & 0x0010000000000000) >> 39) |
				((key & 0x0000040000000000) >> 38) |
				((key & 0x0008000000000000) >> 37) |
				((key & 0x0000002000000000) >> 35) |
				((key & 0x0000000900000000) >> 32) |
				((key & 0x0000014000000000) >> 29) |
				((key & 0x0000000400000000) >> 26) |
				((key & 0x0002000000000000) >> 25) |
				((key & 0x0000008000000000) >> 22) |
				((key & 0x0000000002000000) >> 20) |
				((key & 0x0000400000000000) >> 19) |
				((key & 0x8000000000000000) >> 18) |
				((key & 0x0000000020000000) >> 17) |
				((key & 0x0001000000400000) >> 15) |
				((key & 0x0000800000000000) >>  9) |
				((key & 0x0000000200000000) >>  7) |
				((key & 0x06040A0000000000) >>  6) |
				((key & 0x1000000000000000) >>  5) |
				((key & 0x0000000004000000) >>  4) |
				((key & 0x00200000000C0000)      ) |
				((key & 0x2000000000000000) <<  1) |
				((key & 0x0080000000020000) <<  3) |
				((key & 0x0000100000000000) <<  4) |
				((key & 0x0000200000000000) <<  5) |
				((key & 0x0000000000008000) <<  6) |
				((key & 0x0000001008010000) <<  7) |
				((key & 0x0000000001000000) <<  8) |
				((key & 0x0040000000000002) <<  9) |
				((key & 0x0000000080000000) << 11) |
				((key & 0x0000000000000001) << 15) |
				((key & 0x0000000040000000) << 16) |
				((key & 0x0000000000003000) << 17) |
				((key & 0x0000000000200040) << 19) |
				((key & 0x0000000000000080) << 21) |
				((key & 0x0000000000800020) << 26) |
				((key & 0x0000000010000000) << 28) |
				((key & 0x0000000000000A00) << 30) |
				((key & 0x0000000000100004) << 34) |
				((key & 0x0000000000000400) << 37) |
				((key & 0x0000000000004000) << 45) |
				((key & 0x0000000000000100) << 52) |
				((key & 0x0000000000000010) << 53) |
				((key & 0x0000000000000008) << 58);
		}
	}

	/// <summary>
	/// Spreads the 32 data bits onto the even bit positions and the padding bits onto the odd
	/// positions of a 64-bit word. Each step halves the gap between neighbouring bits and masks
	/// away the copies. Example: data 3 becomes bits 0 and 2 (5), padding 1 becomes bit 1 (2),
	/// giving 7.
	/// </summary>
	protected ulong Interleave(uint data, uint padding) {
		unchecked {
			ulong interleavedData = data & 0x00000000FFFFFFFF;
			ulong interleavedPadding = padding & 0x00000000FFFFFFFF;

			interleavedData = (interleavedData | (interleavedData <<  16)) & 0x0000FFFF0000FFFF;
			interleavedData = (interleavedData | (interleavedData <<   8)) & 0x00FF00FF00FF00FF;
			interleavedData = (interleavedData | (interleavedData <<   4)) & 0x0F0F0F0F0F0F0F0F;
			interleavedData = (interleavedData | (interleavedData <<   2)) & 0x3333333333333333;
			interleavedData = (interleavedData | (interleavedData <<   1)) & 0x5555555555555555;

			interleavedPadding = (interleavedPadding | (interleavedPadding <<  16)) & 0x0000FFFF0000FFFF;
			interleavedPadding = (interleavedPadding | (interleavedPadding <<   8)) & 0x00FF00FF00FF00FF;
			interleavedPadding = (interleavedPadding | (interleavedPadding <<   4)) & 0x0F0F0F0F0F0F0F0F;
			interleavedPadding = (interleavedPadding | (interleavedPadding <<   2)) & 0x3333333333333333;
			interleavedPadding = (interleavedPadding | (interleavedPadding <<   1)) & 0x5555555555555555;

			return interleavedData | (interleavedPadding << 1);
		}
	}

	/// <summary>
	/// Takes the even bits back as data and the odd bits as the padding that was woven in, and
	/// throws DataCorruptException unless that padding equals the expected one, so a segment
	/// written with other padding, or changed since, is rejected. With Interleave's example, 7 and
	/// padding 1 give back 3.
	/// </summary>
	protected uint Deinterleave(ulong data, uint padding) {
		unchecked {
			ulong deinterleavedData = data & 0x5555555555555555;
			ulong deinterleavedPadding = (data >> 1) & 0x5555555555555555;

			deinterleavedData = (deinterleavedData | (deinterleavedData >>  1)) & 0x3333333333333333;
			deinterleavedData = (deinterleavedData | (deinterleavedData >>  2)) & 0x0F0F0F0F0F0F0F0F;
			deinterleavedData = (deinterleavedData | (deinterleavedData >>  4)) & 0x00FF00FF00FF00FF;
			deinterleavedData = (deinterleavedData | (deinterleavedData >>  8)) & 0x0000FFFF0000FFFF;
			deinterleavedData = (deinterleavedData | (deinterleavedData >> 16)) & 0x00000000FFFFFFFF;

			deinterleavedPadding = (deinterleavedPadding | (deinterleavedPadding >>  1)) & 0x3333333333333333;
			deinterleavedPadding = (deinterleavedPadding | (deinterleavedPadding >>  2)) & 0x0F0F0F0F0F0F0F0F;
			deinterleavedPadding = (deinterleavedPadding | (deinterleavedPadding >>  4)) & 0x00FF00FF00FF00FF;
			deinterleavedPadding = (deinterleavedPadding | (deinterleavedPadding >>  8)) & 0x0000FFFF0000FFFF;
			deinterleavedPadding = (deinterleavedPadding | (deinterleavedPadding >> 16)) & 0x00000000FFFFFFFF;

			if(deinterleavedPadding != padding) {
				throw new DataCorruptException();
			}
			
			return (uint)deinterleavedData;
		}
	}

	/// <summary>
	/// Splits data into 16-bit words w, x, y, z (lowest first) and builds a new value from pairwise
	/// XORs. Example: 0x0001000200030004 has w=4, x=3, y=2, z=1 and gives 0x0007000300060002.
	/// </summary>
	protected ulong Checksum(ulong data) {
		ushort w = (ushort)((data & 0x000000000000FFFF));
		ushort x = (ushort)((data & 0x00000000FFFF0000) >> 16);
		ushort y = (ushort)((data & 0x0000FFFF00000000) >> 32);
		ushort z = (ushort)((data & 0xFFFF000000000000) >> 48);
		unchecked {
			return
				((ulong)(w ^ x) << 48) |
				((ulong)(y ^ z) << 32) |
				((ulong)(w ^ y) << 16) |
				((ulong)(x ^ z)      );
		}
	}

	/// <summary>
	/// True when the stored checksum equals the one computed from data.
	/// </summary>
	protected bool Checksum(ulong data, ulong checksum) {
		return (Checksum(data) == checksum);
	}

	/// <summary>
	/// Builds a 64-bit mask with the key in the upper half and a fixed constant in the lower half,
	/// then writes the data's 16-bit words in reverse order, each XORed with the mask word from the
	/// opposite end. Decrypt(ulong, uint) with the same key gives the input back.
	/// </summary>
	protected ulong Encrypt(ulong data, uint key) {
		ulong encryptor = (((ulong)key) << 32) | 0x00000000722631D9;
		ushort encryptor_w = (ushort)((encryptor & 0x000000000000FFFF));
		ushort encryptor_x = (ushort)((encryptor & 0x00000000FFFF0000) >> 16);
		ushort encryptor_y = (ushort)((encryptor & 0x0000FFFF00000000) >> 32);
		ushort encryptor_z = (ushort)((encryptor & 0xFFFF000000000000) >> 48);
		
		ushort data_w = (ushort)(data & 0x000000000000FFFF);
		ushort data_x = (ushort)((data & 0x00000000FFFF0000) >> 16);
		ushort data_y = (ushort)((data & 0x0000FFFF00000000) >> 32);
		ushort data_z = (ushort)((data & 0xFFFF000000000000) >> 48);
		unchecked {
			return
				((ulong)(data_w ^ encryptor_z) << 48) |
				((ulong)(data_x ^ encryptor_y) << 32) |
				((ulong)(data_y ^ encryptor_x) << 16) |
				((ulong)(data_z ^ encryptor_w)      );
		}
	}

	protected uint Encrypt(uint data, uint key) {
		// & and >> both bind tighter than ^, so each key half is masked or shifted before it is
		// XORed with its constant, as in Decrypt.
		ushort encryptor_z = (ushort)(key & 0x0000FFFF ^ 0xE115);
		ushort encryptor_w = (ushort)((key & 0xFFFF0000) >> 16 ^ 0x53CB);
		
		ushort data_x = (ushort)((data & 0xFFFF0000) >> 16);
		ushort data_y = (ushort)(data & 0x0000FFFF);
		unchecked {
			// Swaps the two 16-bit halves while XORing them, so Decrypt(uint, uint) with the same
			// key restores the input.
			return
				((uint)(data_y ^ encryptor_w) << 16) |
				((uint)(data_x ^ encryptor_z)	    );
		}
	}

	/// <summary>
	/// Reads the words back in reverse order and XORs each with the same mask word Encrypt used,
	/// which cancels it.
	/// </summary>
	protected ulong Decrypt(ulong data, uint key) {
		ulong encryptor = (((ulong)key) << 32) | 0x00000000722631D9;
		ushort encryptor_w = (ushort)((encryptor & 0x000000000000FFFF));
		ushort encryptor_x = (ushort)((encryptor & 0x00000000FFFF0000) >> 16);
		ushort encryptor_y = (ushort)((encryptor & 0x0000FFFF00000000) >> 32);
		ushort encryptor_z = (ushort)((encryptor & 0xFFFF000000000000) >> 48);
		
		ushort data_w = (ushort)((data & 0x000000000000FFFF));
		ushort data_x = (ushort)((data & 0x00000000FFFF0000) >> 16);
		ushort data_y = (ushort)((data & 0x0000FFFF00000000) >> 32);
		ushort data_z = (ushort)((data & 0xFFFF000000000000) >> 48);
		unchecked {
			return
				((ulong)(data_z ^ encryptor_z)      ) |
				((ulong)(data_y ^ encryptor_y) << 16) |
				((ulong)(data_x ^ encryptor_x) << 32) |
				((ulong)(data_w ^ encryptor_w) << 48);
		}
	}

	/// <summary>
	/// Swaps the halves back and removes the same XOR that Encrypt(uint, uint) applied.
	/// </summary>
	protected uint Decrypt(uint data, uint key) {
		ushort encryptor_z = (ushort)((key & 0x0000FFFF) ^ 0xE115);
		ushort encryptor_w = (ushort)(((key & 0xFFFF0000) >> 16) ^ 0x53CB);
		
		ushort data_x = (ushort)((data & 0xFFFF0000) >> 16);
		ushort data_y = (ushort)((data & 0x0000FFFF));
		unchecked {
			return
				((uint)(data_x ^ encryptor_w)      ) |
				((uint)(data_y ^ encryptor_z) << 16);
		}
	}

	#endregion

	#region sub-class

	/// <summary>
	/// Snapshot of one stored entry: its names, the padding it was written with and its raw
	/// segments and checksums, as Iterate yields them and Restore takes them.
	/// </summary>
	public struct PropertyTuple {
		public readonly string name;
		public readonly string property;
		public readonly ulong padding;
		public readonly ulong upperData;
		public readonly ulong upperChecksum;
		public readonly ulong lowerData;
		public readonly ulong lowerChecksum;
		public PropertyTuple(string name, string property, ulong padding, ulong upperData, ulong upperChecksum, ulong lowerData, ulong lowerChecksum) {
			this.name = name;
			this.property = property;
			this.padding = padding;
			this.upperData = upperData;
			this.upperChecksum = upperChecksum;
			this.lowerData = lowerData;
			this.lowerChecksum = lowerChecksum;
		}
	}

	/// <summary>
	/// Cache key; struct equality compares all three fields, and the manager enters only through
	/// its hash code, so managers with equal hash codes share entries.
	/// </summary>
	protected struct AttributeKey {
		public readonly int code;
		public readonly string name;
		public readonly string property;
		public AttributeKey(IManager manager, string name, string property) {
			code = manager.GetHashCode();
			this.name = name;
			this.property = property;
		}
	}

	/// <summary>
	/// Wraps the attribute dictionary. Assigning through the indexer adds only new keys, so the
	/// first attribute stored for a key stays; reading a missing key throws KeyNotFoundException.
	/// </summary>
	protected class AttributeRepository : IEnumerable, IEnumerable<KeyValuePair<AttributeKey, StorableAttribute>> {

		public Dictionary<AttributeKey, StorableAttribute> attributes;

		public AttributeRepository() {
			attributes = new Dictionary<AttributeKey, StorableAttribute>();
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}

		public StorableAttribute this[AttributeKey key] {
			get {
				return attributes[key];
			}
			set {
				if(!attributes.ContainsKey(key)) {
					attributes[key] = value;
				}
			}
		}

		public bool Exists(AttributeKey key) {
			return attributes.ContainsKey(key);
		}

		/// <summary>
		/// Boxes the dictionary's enumerator to return it as the interface type.
		/// </summary>
		public IEnumerator<KeyValuePair<AttributeKey, StorableAttribute>> GetEnumerator() {
			return (IEnumerator<KeyValuePair<AttributeKey, StorableAttribute>>)attributes.GetEnumerator();
		}

	}

	#endregion

}
