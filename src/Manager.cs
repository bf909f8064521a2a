/*
 * Base for singleton managers: each instance adds itself to one static list when constructed, so
 * ResetAllManagers can call Reset on all of them.
 */
using System;
using System.Collections.Generic;

public abstract class Manager {

	private static List<IManager> Managers = new List<IManager>();

	protected Manager() {
	}

	protected static void Register(IManager manager) {
		Managers.Add(manager);
	}

	/// <summary>
	/// Runs Reset on every registered manager and leaves their initialized flags as they are.
	/// </summary>
	public static void ResetAllManagers() {
		foreach(IManager manager in Managers) {
			manager.Reset();
		}
	}

}

public abstract class Manager<Type> : Manager, IManager where Type : new() {

	private class Singleton
	{
		internal static readonly Type Instance = new Type();
	}

	protected bool initialized = false;

	/// <summary>
	/// Initialize calls Reset here, before the derived constructor's body runs.
	/// </summary>
	protected Manager() {
		Initialize();
		Manager.Register(this);
	}

	public static Type Instance {
		get {
			return Singleton.Instance;
		}
	}

	public abstract void Reset();

	/// <summary>
	/// The initialized flag keeps Initialize and Finallize from each resetting twice in a row.
	/// </summary>
	public virtual void Initialize() {
		if(!initialized) {
			initialized = true;
			Reset();
		}
	}

	public virtual void Finallize() {
		if(initialized) {
			initialized = false;
			Reset();
		}
	}
	
}
