/*
 * Snaps a horizontally scrolled grid to whole cells. While no drag is active, Update eases the
 * content's anchored x toward the snap point of the cell nearest the current position, and drag
 * begin and end only toggle that easing. Setting Index jumps to a cell at once, and Resize sizes
 * the content to fit every grid child. The three events fire on drag begin, on drag end and on
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect)), DisallowMultipleComponent]
public class FixableSnapScrollview : MonoBehaviour, IBeginDragHandler, IEndDragHandler {
	public delegate void DragBeginHandler(FixableSnapScrollview renderer);
	public delegate void DragEndHandler(FixableSnapScrollview renderer);
	public delegate void ViewUpdateHandler(FixableSnapScrollview renderer);

	public event DragBeginHandler OnDragBegin;
	public event DragEndHandler OnDragEnd;
	public event ViewUpdateHandler OnViewUpdate;

	[SerializeField] protected GridLayoutGroup grid;
	[SerializeField] protected RectTransform rect;

	protected bool dragging = false;
	protected float velocity = 0.0f;

	/// <summary>
	/// Converts the content's negative x offset to a cell index clamped to 0..count-1. Example:
	/// cell 200, left pad 20 and x -450 give point 450, and (450-20)/200 = 2. With no children it
	/// returns 0.
	/// </summary>
	public int Index {
		get {
			var width = (int) grid.cellSize.x;
			var pad = grid.padding.left;
			var point = 0 - (int) rect.anchoredPosition.x;
			var count = grid.transform.childCount;

			if(point <= pad) return 0;
			if(point > width * count + pad) return System.Math.Max(0, count - 1);
			else return System.Math.Min(count - 1, (point - pad) / width);
		}
		set {
			dragging = false;
			rect.anchoredPosition = new Vector2(FindSnapPoint(value), rect.anchoredPosition.y);
		}
	}

	public void Awake() {
		// Gives each event a non-null handler so the calls in Update and in the drag callbacks
		// need no null check; this also replaces anything subscribed before Awake.
		OnDragBegin = Delegate.Empty<FixableSnapScrollview>;
		OnDragEnd = Delegate.Empty<FixableSnapScrollview>;
		OnViewUpdate = Delegate.Empty<FixableSnapScrollview>;
	}

	public void Start() {
		dragging = false;
		velocity = 0.0f;
	}

	public void Update() {
		if(dragging == false) {
			var position = (float) FindSnapPoint(Index);

			if(Mathf.Approximately(position, rect.anchoredPosition.x) == false) {
				// The smooth time is the ScrollRect's elasticity, and velocity carries between
				// frames until a drag end zeroes it.
				rect.anchoredPosition = new Vector2(Mathf.SmoothDamp(
					rect.anchoredPosition.x,
					position,
					ref velocity,
					GetComponent<ScrollRect>().elasticity,
					Mathf.Infinity,
					Time.deltaTime
				), rect.anchoredPosition.y);
			}
		}

		OnViewUpdate(this);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		dragging = true;
		OnDragBegin(this);
	}

	public void OnEndDrag(PointerEventData eventData) {
		velocity = 0.0f;
		dragging = false;
		OnDragEnd(this);
	}

	/// <summary>
	/// Locking turns off horizontal dragging and inertia, and unlocking turns them on again; both
	/// ways the view jumps to the first cell.
	/// </summary>
	public void Lock(bool locked) {
		var scroll = GetComponent<ScrollRect>();

		if(scroll != null) {
			scroll.inertia = !locked;
			scroll.horizontal = !locked;
		}

		Index = 0;
	}

	public void Resize() {
		var width = grid.cellSize.x;
		var count = grid.transform.childCount;
		var pad = grid.padding.left + grid.padding.right;

		rect.sizeDelta = new Vector2(width * count + pad, rect.sizeDelta.y);
	}

	/// <summary>
	/// The ratio is 1 at the cell's snap point and falls linearly to 0 one cell width away; with
	/// cell 200, being 50 off gives 150/200 = 0.75.
	/// </summary>
	public float GetOffsetRatio(int index) {
		return Mathf.Max(0.0f, grid.cellSize.x - Mathf.Abs(FindSnapPoint(index) - rect.anchoredPosition.x)) / grid.cellSize.x;
	}

	/// <summary>
	/// Gives the snap x for a clamped index, shifted by half a cell: cell 200, pad 20 and index 2
	/// give -(20+400+100) = -520.
	/// </summary>
	protected int FindSnapPoint(int x) {
		var width = (int) grid.cellSize.x;
		var pad = grid.padding.left;
		var count = grid.transform.childCount;
		var offset = width / 2;

		return -(pad + width * System.Math.Max(0, System.Math.Min(x, count - 1)) + offset);
	}
}
