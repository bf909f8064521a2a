/*
 * Property attribute that adds a secret and a passphrase, both ulong, to the key and random
 * padding that StorableAttribute supplies; the key goes to the base constructor.
 */
using System;
using System.Security.Cryptography;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class PersistentableAttribute : StorableAttribute
{
	/// <summary>
	/// パスワードハッシュを計算するオブジェクトを特定するためのシークレット
	/// </summary>
	public readonly ulong secret;

	/// <summary>
	/// パスワードハッシュを計算するオブジェクトに依存するパスフレーズ
	/// </summary>
	public readonly ulong passphrase;

	public PersistentableAttribute(ulong secret, ulong passphrase, ulong key) : base(key)
	{
		this.secret = secret;
		this.passphrase = passphrase;
	}
}
