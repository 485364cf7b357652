/*
 * Draws a range outline around a piece of equipment with a LineRenderer that Start adds. The
 * outline is a full ring at the maximum range, or, when a cscr_Targeter reports a sight angle, a
 * sector with bevelled corners. The sector closes near the origin, or along an inner arc when the
 * minimum range exceeds minr. Update recomputes linePoints each frame and pushes them to the
 * renderer, coloured by GetLineColor from the in-range flag, clrMod, the addon type and a
 * selection flag that LateUpdate clears every frame. Static methods repeat the calculation without
 * a transform and can bake it into one shared quad-strip mesh.
 */
using UnityEngine;


[RequireComponent(typeof(cscr_Equipment))]
public class cscr_RangeIndicator : MonoBehaviour {
	public Material lineMaterial;
	/// <summary>
	/// Optional; without it angleOfSight is 0 and the indicator is a full ring.
	/// </summary>
	cscr_Targeter targeter;
	
#region LineProperties
	/// <summary>
	/// An arc gets an inner ring only when the minimum range is above this, otherwise it closes at
	/// the origin; a full ring is the outer ring alone.
	/// </summary>
	private const float minr = 5f;
	/// <summary>
	/// Height lift added to every point; the per-instance points also subtract the object's world
	/// height, so an unrotated, unscaled indicator sits this far above world height zero.
	/// </summary>
	const float flt_abovewater = 0.15f;
	/// <summary>
	/// Points on a full ring; must be at least 2, since the angular step divides by numberOfPoints
	/// - 1.
	/// </summary>
	public int numberOfPoints = 60;
	
	Color lineColor = Color.white;
	static readonly Color clrNormal = new Color(0.0f, 1.0f, 0.0f, 0.1f);
	static readonly Color clrTarget = new Color(1.0f, 0.0f, 0.0f, 0.2f);
	static readonly Color clrSpecial = new Color(0.5f, 0.5f, 0.0f, 0.15f);
	
	static readonly Color clrNormalHi = new Color(0.0f, 1.0f, 0.3f, 0.15f);
	static readonly Color clrTargetHi = new Color(1.0f, 0.1f, 0.0f, 0.25f);
	static readonly Color clrSpecialHi = new Color(0.5f, 0.5f, 0.25f, 0.15f);
	
	public bool drawLines = true;
	public float lineWidth = 1.0f;
	
	/// <summary>
	/// In each corner bevel the x components are distances along the arc, turned into angles by
	/// CircleRads, and the y components are radial steps, inward on the outer arc and outward on
	/// the inner one.
	/// </summary>
	static readonly Vector2 c_1 = new Vector2( 0.8f, 0.6f ), c_2 = new Vector2( 0.2f, 1f );
	
	public static Color sriClr = new Color(1.0f, 1.0f, 1.0f, 0.1f);
	/// <summary>
	/// Shared by every caller of Lines: built once and reused until a forced update refills it.
	/// </summary>
	private static Mesh sriMesh = null;
	private static Material sriMat = null;
#endregion
	
	protected Transform _transform;
	
	private LineRenderer lineRenderer;
	private Vector3[] linePoints;
	private cscr_Equipment equipment;
	private bool mouseOver;
	private float selectedTime;
	private bool _inRange;
	
	public bool _selected = false;
	public bool OnlyOnMouseOver = false;
	
	public float clrMod {
		get;
		set;
	}
	
	public bool selected {
		get {
			return _selected;
		}
		// Raising the flag recolors at once; clearing it recolors nothing, which LateUpdate
		// handles shortly after.
		set {
			if (_selected == value)
				return;
			_selected = value;
			if (_selected)
				UpdateLineColor();
		}
	}
	
	private float angleOfSight{
		// Degrees; the arc starts about this far from local +z on the -x side.
		get { return targeter? targeter.angleOfSight : 0f; }
	}
	
	void Awake(){
		_transform = transform;
		equipment = GetComponent<cscr_Equipment>();
		targeter = GetComponent<cscr_Targeter>();
		clrMod = 1.0f;
		// The flag is already false, so the setter returns without recoloring; SetInRange then
		// sets the first colour while lineRenderer is still null.
		selected = false;
		SetInRange(false);
		
		// OnMouseEnter and OnMouseExit only fire for objects with a collider, so mouseOver would
		// never become true.
		if( OnlyOnMouseOver &&
		   (!GetComponent<Collider>()) )
			Debug.LogError("Can't draw only on mouse over without a colider :(", this);
	}
	
	void Start () {
		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.useWorldSpace = false;
		
		lineRenderer.material = lineMaterial;
		lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		lineRenderer.receiveShadows = false;
		CalcAndDraw();
	}
	
	void Update() {
		CalcAndDraw();
	}
	
	/// <summary>
	/// Selection is a per-frame flag: code selecting this indicator must set selected every frame
	/// before LateUpdate clears it. While unselected, once more than a frame plus 0.01 s has passed
	/// since selectedTime, the colour is refreshed and selectedTime is pushed 0.5 s ahead, so an
	/// unselected indicator recolors about every half second.
	/// </summary>
	void LateUpdate() {
		if(_selected){
			selectedTime = Time.time;
		} else if(Time.time - selectedTime > Time.deltaTime + 0.01f){
			selectedTime = Time.time + 0.5f;
			UpdateLineColor();
		}
		
		_selected = false;
	}
	
	void OnMouseEnter(){
		mouseOver = true;
	}
	
	void OnMouseExit(){
		mouseOver = false;
	}
	
	public void SetInRange(bool value = true){
		_inRange = value;
		lineColor = GetLineColor(value);
	}
	
	public void UpdateLineColor(){
		lineColor = GetLineColor(_inRange);
	}
	
	private Color GetLineColor(bool inRange){
		// While the renderer exists but is disabled the stored colour becomes fully transparent,
		// and stays so until a recolor runs with the renderer enabled.
		if( lineRenderer && !lineRenderer.enabled)
			return new Color(0f,0f,0f,0f);
		
		float clr = clrMod;
		if(equipment is cscr_Addon){
			Color a = selected? clrSpecialHi : clrSpecial;
			return new Color(a.r * clr, a.g * clr, a.b * clr, a.a);
		} else if(selected) {
			// Keeps a selected line at least half bright: clrMod 0 gives 0.5, clrMod 1 gives 1.
			clr = 0.5f + 0.5f*clr;
			Color o = inRange? clrTargetHi : clrNormalHi;
			return new Color(o.r * clr, o.g * clr, o.b * clr, o.a);
		} else {
			Color o = inRange? clrTarget : clrNormal;
			return new Color(o.r * clr, o.g * clr, o.b * clr, o.a);
		}
	}
	
	private void CalcAndDraw(){
		CalculateIndicator();
		DrawIndicator();
	}
	
	private void CalculateIndicator(){
		// One step of the full ring in radians; 60 points give 360/59, about 6.1 degrees.
		float w = (360f/(numberOfPoints - 1)) * (Mathf.PI /180);
		
		float p = 0;
		int mn = 0;
		int n = numberOfPoints;
		int k = n/2;
		
		if( angleOfSight > 0){
			// Counts arc points as the sight angle over 180/numberOfPoints degrees, plus one. For
			// 90 degrees and 60 points, n = 31 and k = 15, so p starts at -15 steps, about -91.5
			// degrees; a sector closing near the origin ends at +15 steps.
			n = Mathf.RoundToInt(angleOfSight/(360f/(n*2))) + 1;
			k = n/2;
			
			p = -w*k;
			
			if(equipment.flt_minRange > minr){
				// Room for the inner arc, the corner bevels and the bridge point between the arcs;
				// mn adds one more slot, removed again once length is set.
				n *= 2;
				n += 8;
				mn = 1;
			} else {
				n += 6;
			}
			
			k = Mathf.FloorToInt(n/2f) - 1;
		}
		else
			n--;
		n += mn;
		
		// Slots 0 and length - 1 hold the closing point, which is why SetLinePoint writes at index
		// + 1.
		int length = n+2;
		// The array is reused while its size is unchanged, so the per-frame recompute allocates
		// only when the point count changes.
		if( linePoints == null || linePoints.Length != length)
			linePoints = new Vector3[length];
		
		n-=mn;
		if(angleOfSight > 0 && equipment.flt_minRange > minr){
			float q = p;
			for(int i=2; i<k-2; i++){
				SetLinePoint(i, CalculateCirclePoint(p, true)) ;
				p += w;
			}
			p -= w;
			SetCornersPoints(2,q , k-3, p, true);
			
			k++;
			n++;
			p = -q;
			for(int i=k+2; i<n-2; i++){
				SetLinePoint(i, CalculateCirclePoint(p, false));
				p -= w;
			}
			p += w;
			SetCornersPoints(k+2,-q , n-3, p, false, true);
			// LinePointsCenter returns points that are already lifted, so y is cleared before
			// SetLinePoint lifts it again.
			Vector3 point = LinePointsCenter(k-2,k);
			point.y = 0f;
			SetLinePoint(k-1,point);
		}
		else if( angleOfSight > 0 ){
			float q = p;
			for(int i=3; i<n-3; i++){
				SetLinePoint(i, CalculateCirclePoint(p, true)) ;
				p += w;
			}
			p -= w;
			SetCornersPoints(3,q , n-4, p, true);
			SetLinePoint(n-1,new Vector3(1f,0f,-0.4f) );
			SetLinePoint(0,new Vector3(-1f,0f,-0.4f) );
		}
		else {
			for(int i=0; i<n; i++){
				SetLinePoint(i, CalculateCirclePoint(p, true)) ;
				
				p += w;
			}
		}
		
		// The line starts and ends midway between the first and last points. For a sector closing
		// near the origin these are (-1, y, -0.4) and (1, y, -0.4); their midpoint z of -0.4 is
		// within 0.5 and snaps to 0, so the outline closes at the origin.
		Vector3 pc = LinePointsCenter(0, n - 1);
		if(Mathf.Abs(pc.z) <= 0.5f)
			pc.z = 0f;
		linePoints[0] = pc;
		linePoints[length-1] = pc;
	}
	
	/// <summary>
	/// Replaces the end point of an arc with a three-point bevel, filling the two slots before the
	/// left end and after the right end. The end moves 1 unit of arc length toward the arc's
	/// middle. The next two points step 0.6 and 0.2 units radially while moving 0.8 and 0.2 units
	/// back out, with the middle one raised 0.03. counter reverses the angular direction for the
	/// inner arc, which is walked backwards.
	/// </summary>
	void SetCornersPoints(int leftIndex, float leftP, int rightIndex, float rightP, bool maximum, bool counter = false){
		float range = maximum? equipment.flt_maxRange : equipment.flt_minRange;
		int multi = maximum? 1 : -1;
		int count = counter? -1 : 1;
		
		int i0 = leftIndex;
		int i2 = leftIndex-2, i1 = leftIndex-1;
		int j0 = rightIndex;
		int j1 = rightIndex+1, j2 = rightIndex+2;
		
		// Arc length over radius gives radians: with a range of 20 the ends move 1/20 = 0.05 rad,
		// about 2.9 degrees.
		AddSub(count * CircleRads(-(c_1.x + c_2.x), range), ref rightP, ref leftP);
		SetLinePoint(i0, CalculateCirclePoint(leftP, range));
		SetLinePoint(j0, CalculateCirclePoint(rightP, range));
		range -= c_1.y * multi;
		AddSub(count * CircleRads(c_1.x, range), ref rightP, ref leftP);
		SetLinePoint(i1, CalculateCirclePoint(leftP, range, 0.03f));
		SetLinePoint(j1, CalculateCirclePoint(rightP, range, 0.03f));
		range -= c_2.y * multi;
		AddSub(count * CircleRads(c_2.x, range), ref rightP, ref leftP);
		SetLinePoint(i2, CalculateCirclePoint(leftP, range));
		SetLinePoint(j2, CalculateCirclePoint(rightP, range));
	}
	
	static float CircleRads(float dist, float range){
		return dist / range;
	}
	
	static void AddSub(float val, ref float fa, ref float fs){
		fa = fa + val;
		fs = fs - val;
	}
	
	/// <summary>
	/// Angle 0 points along +z and grows toward +x: p = 0 gives (0, y, range), p = pi/2 gives
	/// (range, y, 0).
	/// </summary>
	Vector3 CalculateCirclePoint(float p, bool maximum, float y = 0){
		float range = maximum? equipment.flt_maxRange : equipment.flt_minRange;
		return new Vector3(
				range * Mathf.Sin(p),
				y,
				range * Mathf.Cos(p)
				);
	}
	
	static Vector3 CalculateCirclePoint(float p, float range, float y = 0){
		return new Vector3(
			range * Mathf.Sin(p),
			y,
			range * Mathf.Cos(p)
			);
	}
	
	static Vector3 CalculateCirclePoint(float p, float range, Vector3 scale, float y = 0){
		return new Vector3(
			range * Mathf.Sin(p) * scale.x,
			y,
			range * Mathf.Cos(p) * scale.z
			);
	}
	
	/// <summary>
	/// Scales the radius by power(sin) + power(cos), which is 1 on the axes and grows toward the
	/// diagonals. At 45 degrees each term is about 0.537, so the radius is about 1.07 times range,
	/// giving a squarish outline.
	/// </summary>
	static Vector3 CalculateSqrCirclePoint(float p, float range, Vector3 scale, float y = 0){
		float s = Mathf.Sin(p),
			  c = Mathf.Cos(p),
			  pow = power(s) + power(c);
		
		return new Vector3(
			range * s * scale.x * pow,
			y,
			range * c * scale.z * pow
			);
	}
	
	/// <summary>
	/// Clamp01 of 1 - 0.75 f^2 - 0.25 |f|^3: 1 at 0, 0 at 1, about 0.537 at 0.7071.
	/// </summary>
	static float power(float f){
		if(f < 0)
			f = -f;
		float a = f*f;
		return Mathf.Clamp01(1f - (a * 0.75f + a * f * 0.25f));
	}
	
	void SetLinePoint (int index, Vector3 position) {
		position.y += -_transform.position.y + flt_abovewater;
		linePoints[index+1] = position;
	}
	public Vector3 LinePointsCenter(int i1, int i2){
		return 0.5f * linePoints[i1 + 1] + 0.5f * linePoints[i2 + 1];
	}
	
	void DrawIndicator () {
		if( drawLines && ( !OnlyOnMouseOver || mouseOver ) ) {
			lineRenderer.SetColors(lineColor, lineColor);
			lineRenderer.SetWidth(lineWidth, lineWidth);
			lineRenderer.SetVertexCount(linePoints.Length);
			for (int i = 0; i < linePoints.Length; i++) {
				lineRenderer.SetPosition(i, linePoints[i]);
			}
			lineRenderer.enabled = true;
		} else {
			lineRenderer.enabled = false;
		}
	}
	
	public static Vector3[] CalculateSqrIndicatorStatic(float range, Vector3 scale, int numberOfPoints = 60){
		float w = (360f/(numberOfPoints - 1)) * (Mathf.PI /180);
		
		float p = 0;
		int n = numberOfPoints;
		
		n--;
		
		int length = n+2;
		Vector3[] linePoints = new Vector3[length];
		
		for(int i=0; i<n; i++){
			SetLinePoint(ref linePoints, i, CalculateSqrCirclePoint(p, range, scale)) ;
			
			p += w;
		}
		
		Vector3 pc = LinePointsCenter(ref linePoints, 0, n - 1);
		if(Mathf.Abs(pc.z) <= 0.5f)
			pc.z = 0f;
		linePoints[0] = pc;
		linePoints[length-1] = pc;
		
		return linePoints;
	}
	
	public static Vector3[] CalculateIndicatorStatic(cscr_Equipment equipment, float angleOfSight = 0, int numberOfPoints = 60) {
		return CalculateIndicatorStatic(angleOfSight, equipment.flt_minRange, equipment.flt_maxRange, numberOfPoints);
	}
	
	/// <summary>
	/// Mirrors CalculateIndicator with explicit ranges, but always returns a new array and lifts
	/// points only by flt_abovewater, since there is no transform.
	/// </summary>
	public static Vector3[] CalculateIndicatorStatic(float angleOfSight, float flt_minRange, float flt_maxRange, int numberOfPoints = 60) {
		float w = (360f/(numberOfPoints - 1)) * (Mathf.PI /180);
		
		float p = 0;
		int mn = 0;
		int n = numberOfPoints;
		int k = n/2;
		
		if( angleOfSight > 0){
			n = Mathf.RoundToInt(angleOfSight/(360f/(n*2))) + 1;
			k = n/2;
			
			p = -w*k;
			
			if(flt_minRange > minr){
				n *= 2;
				n += 8;
				mn = 1;
			} else {
				n += 6;
			}
			
			k = Mathf.FloorToInt(n/2f) - 1;
		}
		else
			n--;
		n += mn;
		
		int length = n+2;
		Vector3[] linePoints = new Vector3[length];
		
		n-=mn;
		if(angleOfSight > 0 && flt_minRange > minr){
			float q = p;
			for(int i=2; i<k-2; i++){
				SetLinePoint(ref linePoints, i, CalculateCirclePoint(p, flt_maxRange)) ;
				p += w;
			}
			p -= w;
			SetCornersPoints(ref linePoints, 2,q , k-3, p, true, flt_maxRange);
			
			k++;
			n++;
			p = -q;
			for(int i=k+2; i<n-2; i++){
				SetLinePoint(ref linePoints, i, CalculateCirclePoint(p, flt_minRange));
				p -= w;
			}
			p += w;
			SetCornersPoints(ref linePoints, k+2,-q , n-3, p, false, flt_minRange, true);
			Vector3 point = LinePointsCenter(ref linePoints, k-2, k);
			point.y = 0f;
			SetLinePoint(ref linePoints, k-1, point);
		}
		else if( angleOfSight > 0 ){
			float q = p;
			for(int i=3; i<n-3; i++){
				SetLinePoint(ref linePoints, i, CalculateCirclePoint(p, flt_maxRange)) ;
				p += w;
			}
			p -= w;
			SetCornersPoints(ref linePoints, 3,q , n-4, p, true, flt_maxRange);
			SetLinePoint(ref linePoints, n-1,new Vector3(1f,0f,-0.4f) );
			SetLinePoint(ref linePoints, 0,new Vector3(-1f,0f,-0.4f) );
		}
		else {
			for(int i=0; i<n; i++){
				SetLinePoint(ref linePoints, i, CalculateCirclePoint(p, flt_maxRange)) ;
				
				p += w;
			}
		}
		
		Vector3 pc = LinePointsCenter(ref linePoints, 0, n - 1);
		if(Mathf.Abs(pc.z) <= 0.5f)
			pc.z = 0f;
		linePoints[0] = pc;
		linePoints[length-1] = pc;
		
		return linePoints;
	}
	
	static void SetCornersPoints(ref Vector3[] linePoints, int leftIndex, float leftP, int rightIndex, float rightP, bool maximum, float range, bool counter = false){
		int multi = maximum? 1 : -1;
		int count = counter? -1 : 1;
		
		int i0 = leftIndex;
		int i2 = leftIndex-2, i1 = leftIndex-1;
		int j0 = rightIndex;
		int j1 = rightIndex+1, j2 = rightIndex+2;
		
		AddSub(count * CircleRads(-(c_1.x + c_2.x), range), ref rightP, ref leftP);
		SetLinePoint(ref linePoints, i0, CalculateCirclePoint(leftP, range));
		SetLinePoint(ref linePoints, j0, CalculateCirclePoint(rightP, range));
		range -= c_1.y * multi;
		AddSub(count * CircleRads(c_1.x, range), ref rightP, ref leftP);
		SetLinePoint(ref linePoints, i1, CalculateCirclePoint(leftP, range, 0.03f));
		SetLinePoint(ref linePoints, j1, CalculateCirclePoint(rightP, range, 0.03f));
		range -= c_2.y * multi;
		AddSub(count * CircleRads(c_2.x, range), ref rightP, ref leftP);
		SetLinePoint(ref linePoints, i2, CalculateCirclePoint(leftP, range));
		SetLinePoint(ref linePoints, j2, CalculateCirclePoint(rightP, range));
	}
	
	static void SetLinePoint(ref Vector3[] linePoints, int index, Vector3 position) {
		position.y +=flt_abovewater;
		linePoints[index+1] = position;
	}
	static Vector3 LinePointsCenter(ref Vector3[] linePoints, int i1, int i2){
		return 0.5f * linePoints[i1 + 1] + 0.5f * linePoints[i2 + 1];
	}
	
#region StaticLines
	public static void Lines(Matrix4x4 matrix, cscr_Equipment equipment, float angleOfSight = 0, float lineSize = 1f, bool forceUpdate = false){
		Lines(matrix, equipment.flt_minRange, equipment.flt_maxRange, angleOfSight, lineSize, forceUpdate);
	}
	public static void Lines(Matrix4x4 matrix, float flt_minRange, float flt_maxRange, float angleOfSight = 0, float lineSize = 1f, bool forceUpdate = false){
		// The call that builds or refills the mesh draws nothing; only later calls draw. Ranges,
		// angle and line size only take effect when the mesh is built, so changing them needs
		// forceUpdate.
		if(sriMesh == null || forceUpdate){
			
			// A forced update refills the mesh made before and keeps its material, making no new ones.
			if(!sriMesh) sriMesh = new Mesh();
			if(!sriMat) sriMat = new Material(Shader.Find("Particles/Alpha Blended"));
			sriMat.SetColor("_TintColor",new Color(1.0f, 1.0f, 1.0f, 0.0f));
			Vector3[] linePoints = CalculateIndicatorStatic(angleOfSight, flt_minRange, flt_maxRange);
			CreateLines(sriMesh, linePoints, lineSize);
		}
		else {
			sriMat.SetColor("_TintColor",sriClr);
			DrawLines(sriMesh, matrix, sriMat);
		}
	}
	
	public static void DrawLines(Mesh m, Matrix4x4 matrix, Material mat){
		Graphics.DrawMesh(m, matrix, mat, 0);
	}
	
	public static void CreateLines(Mesh m, Vector3[] linePoints, float lineSize){
		m.Clear(false);
		// One quad per consecutive pair of points; each segment's start corners are averaged with
		// the previous segment's end corners, so neighbouring quads meet in one shared edge.
		int numOfVertices = linePoints.Length*2;
		int numOfTriangles = linePoints.Length*6;
		Vector3[] vertices = new Vector3[numOfVertices];
		Vector2[] uv = new Vector2[numOfVertices];
		Vector3[] normals = new Vector3[numOfVertices];
		int[] triangles = new int[numOfTriangles];
		
		Vector3 Sp = linePoints[0];
		Vector3 S = linePoints[1];
		Vector3 N = Vector3.up;
		
		Vector3[] quad = MakeQuad(Sp, S, N, lineSize);
		vertices[0] = quad[0];
		vertices[1] = quad[1];
		vertices[2] = quad[2];
		vertices[3] = quad[3];
		
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 1;
		triangles[4] = 3;
		triangles[5] = 2;
		
		uv[0] = new Vector2(0.0f,1.0f);
		uv[1] = new Vector2(1.0f,1.0f);
		uv[2] = new Vector2(0.0f,0.0f);
		uv[3] = new Vector2(1.0f,0.0f);
		
		normals[0] = normals[1] = normals[2] = normals[3] = N;
		
		for(int i = 1; i<linePoints.Length-1; i++){
			Sp = linePoints[i];
			S = linePoints[i+1];
			
			quad= MakeQuad(Sp, S, N, lineSize);
			
			int j = i*2;
			int k = i*6;
			
			vertices[j] = (vertices[j] + quad[0]) * 0.5f;
			vertices[j+1] = (vertices[j+1] + quad[1]) * 0.5f;
			vertices[j+2] = quad[2];
			vertices[j+3] = quad[3];
			
			triangles[k] = j;
			triangles[k+1] = j+1;
			triangles[k+2] = j+2;
			triangles[k+3] = j+1;
			triangles[k+4] = j+3;
			triangles[k+5] = j+2;
			
			uv[j] = new Vector2(1.0f, (float)i);
			uv[j+1] = new Vector2(0.0f, (float)i);
			uv[j+2] = new Vector2(1.0f, (float)(i+1));
			uv[j+3] = new Vector2(0.0f, (float)(i+1));
			
			normals[j] = (normals[j] + N)*0.5f;
			normals[j+1] = (normals[j+1] + N)*0.5f;
			normals[j+2] = N;
			normals[j+3] = N;
		}
		
		m.vertices = vertices;
		m.triangles = triangles;
		m.normals = normals;
		m.uv = uv;
		
		m.RecalculateBounds();
	}
	
	private static Vector3[] MakeQuad(Vector3 s, Vector3 e, Vector3 n, float w) {
		w*= 0.5f;
		
		Vector3[] q = new Vector3[4];
		
		// The cross product of up with the segment direction gives a horizontal side vector, and
		// the quad is w wide and centred on the segment. Equal start and end points give a zero
		// vector and a flat quad.
		Vector3 d = Vector3.Cross(n, e - s);
		d.Normalize();
		q[0] = s + d * w;
		q[1] = s + d * -w;
		q[2] = e + d * w;
		q[3] = e + d * -w;
		
		return q;
	}
#endregion
}
