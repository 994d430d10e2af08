/*
 * Draws a rectangular outline from four LineRenderer children, one per edge, spanning two opposite
 * corners. Awake builds the renderers; UpdatePos places the edges. Outside the editor, UpdatePos
 * must be called after corners or width change. SetColor and SetTexture restyle all four edges.
 */
using UnityEngine;

public class QuadRenderer : MonoBehaviour {
	
	public enum QuadGlowType
	{
		PlayerGlow = 0, EnemyGlow, PlayerLargeGlow, EnemyLargeGlow};
	
	public LineRenderer[] lines;
	public Material current;
	public Vector3 topleft, bottomRight;
	public bool isWorldSpace = false;
	public float width=1;
	public Texture2D[] texturesList;
	public Material[] materialList;

	void Awake() {
		// An array not exactly four long is replaced by four new child objects, dropping any
		// assigned entries.
		if(lines == null || lines.Length != 4) {
			lines = new LineRenderer[4];
			for(int i=0;i<4;i++) {
				GameObject go= new GameObject(string.Format("Lines {0}", i+1));
				go.transform.parent = gameObject.transform;
				lines[i] = go.AddComponent<LineRenderer>();
			}
		}
	}

	public void SetColor(Color color)
	{
		for(int i=0;i<4;i++) {
			lines[i].renderer.material.color = color;
		}
	}
	
	public void SetTexture(QuadGlowType type)
	{
		for(int i=0;i<4;i++)
		{
			// Only edges whose current texture differs get a new material, and texturesList must
			// hold four textures, indexed by the glow type.
			if(lines[i].renderer.sharedMaterial.mainTexture != texturesList[(int)type])
			{
				switch (type)
				{
				case QuadGlowType.PlayerGlow:
				case QuadGlowType.EnemyGlow:
					lines[i].renderer.material = materialList[0];
						break;
				case QuadGlowType.PlayerLargeGlow:
				case QuadGlowType.EnemyLargeGlow:
					lines[i].renderer.material = materialList[1];
					break;
				};

				lines[i].renderer.material.mainTexture = texturesList[(int)type];
			}
		}
	}
	
	/// <summary>
	/// The new width shows only at the next UpdatePos.
	/// </summary>
	public void SetWidth(float w) {
		width = w;
	}
	
	public void Update() {
		if(Application.isEditor) {
			UpdatePos();
		}
	}
	
	public  void UpdatePos() {
		float width2 = width*0.5f;
		// Max and Min sort the corners per axis, so (4,0,0) and (0,2,0) give topRight (4,2,0) and
		// bottomLeft (0,0,0) in either order.
		Vector3 topRight = Vector3.Max(topleft, bottomRight);
		Vector3 bottomLeft = Vector3.Min(topleft, bottomRight);
		Vector3 topLeft = new Vector3(bottomLeft.x,topRight.y,topRight.z);
		Vector3 bottomRightCorner = new Vector3(topRight.x,bottomLeft.y,bottomLeft.z);
		// Half-width offsets extend each edge past its corners so thick lines meet without gaps.
		Vector3 xOffset = new Vector3(width2,0,0);
		Vector3 yOffset = new Vector3(0,width2,0);
		
		lines[0].useWorldSpace= isWorldSpace;		
		lines[0].SetPosition(0, topLeft - xOffset);
		lines[0].SetPosition(1, topRight + xOffset);
		lines[0].SetWidth(width,width);
		
		lines[1].useWorldSpace= isWorldSpace;		
		lines[1].SetPosition(0, topRight + yOffset);
		lines[1].SetPosition(1, bottomRightCorner -yOffset);		
		lines[1].SetWidth(width,width);
		
		lines[2].useWorldSpace= isWorldSpace;		
		lines[2].SetPosition(0, bottomRightCorner + xOffset);
		lines[2].SetPosition(1, bottomLeft - xOffset);
		lines[2].SetWidth(width,width);
		
		lines[3].useWorldSpace= isWorldSpace;		
		lines[3].SetPosition(0, bottomLeft - yOffset);
		lines[3].SetPosition(1, topLeft +yOffset);
		lines[3].SetWidth(width,width);
		
		
	}
}
