/*
 * Class attribute that joins its path components with "/" into one path; no components give an
 * empty string.
 */
using System;
using System.Security.Cryptography;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ResourceAttribute : Attribute
{
	/// <summary>
	/// リソースのパス
	/// </summary>
	public readonly string path = null;

	public ResourceAttribute(params string[] components)
	{
		this.path = String.Join("/", components);
	}
}
