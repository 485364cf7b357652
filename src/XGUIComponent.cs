using UnityEngine;

/// <summary>
/// Base of the GUI widgets; on its own it is a container that only lays out its children.
/// The layout comes from the Transform: localPosition x/y are GUI pixels from the point that the
/// anchors pick on the parent component's rect (the screen when there is none), and the rect hangs
/// right and down from that point. Example: Middle/Bottom on a 1024x768 screen with localPosition
/// (-100, -300) and 200x100 gives the rect (412, 468, 200, 100).
/// </summary>
public class XGUIComponent : MonoBehaviour {
	public HAnchor hAnchor;
	public VAnchor vAnchor;
	public SizeFormat sizeFormat;
	/// <summary>
	/// Pixels, or with a percentage format 0..100 of the parent's or the screen's size.
	/// </summary>
	public float width, height;
	/// <summary>
	/// The cscr_GUIManager matrix the component is drawn under: 0 none, 1 centre, 2 bottom centre.
	/// </summary>
	public int scaleMode;
	public GUIStyle style = new GUIStyle();
	public string text = "";
	
	public Transform _transform { get; private set; }
	
	public virtual string Text {
		get { return text; }
		set { text = value; }
	}
	
	void Awake() {
		_transform = transform;
	}
	
	void OnEnable() {
		// Without a GUI manager (a bare scene) nothing is drawn.
		if (cscr_GUIManager.Instance)
			cscr_GUIManager.Instance.AddGUIEvent(DrawGUI, Depth(), scaleMode);
	}
	
	void OnDisable() {
		if (cscr_GUIManager.Instance)
			cscr_GUIManager.Instance.RemoveGUIEvent(DrawGUI);
	}
	
	/// <summary>
	/// Called by cscr_GUIManager for every GUI event while registered. A component under the mouse
	/// marks the mouse as over the GUI, so the world below does not take the click.
	/// </summary>
	public virtual void DrawGUI() {
		if (GetPosition().Contains(Event.current.mousePosition))
			cscr_Flags.MouseOverGUI = true;
	}
	
	/// <summary>
	/// The rect in GUI coordinates (y from the top), before the scale matrix.
	/// </summary>
	public Rect GetPosition() {
		XGUIComponent parent = ParentComponent();
		Rect area = parent ? parent.ChildArea() : new Rect(0, 0, Screen.width, Screen.height);
		
		float w = width, h = height;
		if (sizeFormat == SizeFormat.Percentages) {
			w = area.width * width / 100f;
			h = area.height * height / 100f;
		} else if (sizeFormat == SizeFormat.ScreenPercentages) {
			w = Screen.width * width / 100f;
			h = Screen.height * height / 100f;
		}
		
		float x = hAnchor == HAnchor.Left ? area.xMin : (hAnchor == HAnchor.Middle ? area.center.x : area.xMax);
		float y = vAnchor == VAnchor.Top ? area.yMin : (vAnchor == VAnchor.Middle ? area.center.y : area.yMax);
		Vector3 pos = transform.localPosition;
		return new Rect(x + pos.x, y + pos.y, w, h);
	}
	
	/// <summary>
	/// Takes the scale mode of the parent component (after a reparent) and the depth of the current
	/// z.
	/// </summary>
	public void UpdateRescale() {
		XGUIComponent parent = ParentComponent();
		if (parent)
			scaleMode = parent.scaleMode;
		if (cscr_GUIManager.Instance)
			cscr_GUIManager.Instance.UpdateGUIEvent(DrawGUI, scaleMode);
		UpdateZOrder();
	}
	
	/// <summary>
	/// Call after changing z.
	/// </summary>
	public void UpdateZOrder() {
		if (cscr_GUIManager.Instance)
			cscr_GUIManager.Instance.UpdateGUIEvent(DrawGUI, Depth());
	}
	
	/// <summary>
	/// The rect that child components are placed in.
	/// </summary>
	protected virtual Rect ChildArea() {
		return GetPosition();
	}
	
	/// <summary>
	/// A lower world z is nearer, as a camera sees it, so it draws later and ends up on top (a popup
	/// at z -4 covers the GUI at 0). Each parent component adds a little, so a child at its parent's
	/// z draws above it.
	/// </summary>
	private float Depth() {
		float depth = -transform.position.z;
		for (XGUIComponent parent = ParentComponent(); parent; parent = parent.ParentComponent())
			depth += 0.001f;
		return depth;
	}
	
	private XGUIComponent ParentComponent() {
		for (Transform t = transform.parent; t; t = t.parent) {
			XGUIComponent parent = t.GetComponent<XGUIComponent>();
			if (parent)
				return parent;
		}
		return null;
	}
}
