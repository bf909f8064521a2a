/*
 * A base component that holds a model bound at runtime and checks itself against a numeric tag set
 * in the inspector.
 */
using UnityEngine;

public abstract class RuntimeModelObject<ModelType> : MonoBehaviour {
	[SerializeField] protected uint modelObjectTag;

	protected ModelType model;

	public ModelType Model { get { return model; } }

	public bool Is(uint tag) {
		return tag == modelObjectTag;
	}

	public void BindRuntimeModel(ModelType model) {
		this.model = model;
	}
}
