/*
 * Defines three exception types, each with only a parameterless constructor that calls Exception's
 * default one.
 */
using System;

public class DataNotFoundException : Exception {
	// Constructor
	public DataNotFoundException() : base() {
	}
}

public class DataCorruptException : Exception {
	// Constructor
	public DataCorruptException() : base() {
	}
}

public class DataNotStorableException : Exception {
	// Constructor
	public DataNotStorableException() : base() {
	}
}
