/*
 * Property attribute that carries a caller-given ulong key and a ulong padding drawn from a
 * cryptographic random generator when the attribute is constructed.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class StorableAttribute : Attribute
{
	/// <summary>
	/// フィールドの並び替えに依存しないキー
	/// </summary>
	public readonly ulong key;

	/// <summary>
	/// 一連の値を隠すためのパディング
	/// </summary>
	public readonly ulong padding;

	public StorableAttribute(ulong key)
	{
		this.key = key;
		this.padding = GenerateRandomPadding();
	}

	protected ulong GenerateRandomPadding()
	{
		var buffer = new byte[8];
		var provider = new RNGCryptoServiceProvider();
		provider.GetBytes(buffer);
		// Reversing on little-endian hosts makes ToUInt64 read the buffer in big-endian order on
		// every host.
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(buffer);
		}
		return BitConverter.ToUInt64(buffer, 0);
	}
}
