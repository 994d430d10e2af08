using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Lays out HTML-styled text as one child TextMesh per fragment and wraps at width. It also runs in
/// the editor, so layout and materials are built outside play mode too.
/// </summary>
[ExecuteInEditMode]
public class TextFieldMesh : MonoBehaviour {
	
	private Vector3 basePosition, min, max;

	public string text;
	protected string lastText;
	public float width = 2.74f;
	protected float lastWidth;

	protected float height;
	public float lineSpace = -.2f;
	protected float lastLineSpace;

	public GameObject prefabText;
	public Font normal, bold, italic;
	public Color defaultColor = Color.black;
	protected Dictionary<TextMesh, Color> colors = new Dictionary<TextMesh, Color>();

	protected TextMesh textMesh = null;
	[HideInInspector]
	public HtmlText htmlText;
	
	public SpriteMouseDelegate onMouseEnterDelegate = null,
	onMouseExitDelegate = null,
	onMouseDragDelegate = null,
	onMouseUpDelegate = null,
	onMouseDownDelegate = null,
	onMouseOverDelegate = null;
	
	public delegate void SpriteMouseDelegate();
	
	#region Propertie
	public string Text {
		get {
			return text;
		}
		set {
			this.text = value;
			// While the object is inactive, only the string is stored.
			if(gameObject.active) {
				htmlText = HtmlText.Create(value, normal, bold, italic, defaultColor);
				ParseTextWithWordsAndTags();
			}
		}
	}
	
	// Informations
	public int Length {
		get {
			if(htmlText != null)
				return htmlText.length;
			return 0;
		}
	}

	public int NbLines {
		get {
			return nbLines;
		}
	}

	// Levels
	public int maxLines;
	private int nbLines;
	private int currentLine;
	#endregion

	private List<List<TextMesh>> lines = new List<List<TextMesh>>();
	public Pair<string, TextMesh> clippedText;
	
	void Awake()
	{
		if(rigidbody == null)
		{
			gameObject.AddComponent<Rigidbody>();
		}
		// The root's own collider is removed, so only the trigger BoxColliders added to each
		// laid-out fragment remain. Destroy cannot be used in edit mode, hence DestroyImmediate
		// there.
		if(collider != null)
		{
			if(Application.isEditor)
				GameObject.DestroyImmediate(collider);
			else
				GameObject.Destroy(collider);

		}

		if(Application.isPlaying)
		{
			if(rigidbody.useGravity)
				rigidbody.useGravity = false;
		}
	}
	
	// Use this for initialization
	void Start () {
		// Captured before the first layout; a re-layout moves the root back here to undo paging by
		// Next.
		basePosition = transform.position;
		Update();
	}
	
	// Update is called once per frame
	void Update () {
		if(gameObject.active)
		{
			if(htmlText == null)
			{
				htmlText = HtmlText.Create(text, normal, bold, italic, defaultColor);
				ParseTextWithWordsAndTags();
			}
		}
		else
		{
			if(htmlText != null)
			{
				htmlText = null;
			}
		}
	}
	
	/// <summary>
	/// It's the main and heavy algorithm to prepare text mesh for dispay.
    /// The method receive the number of character to display. It's more
    /// performant if you receive only parts of the string.
	/// </summary>
    /// <param name="length">Number of chracters to display</param>
	public void ParseTextWithWordsAndTags(int length)
	{
		// If the text is already displayed, remove all children and restart the position
		if(currentLine != 0)
		{
			currentLine = 0;
			transform.position = basePosition;
		}
		lines.Clear();
		
		Clear();
		
		// When there is some text to display
		if(!String.IsNullOrEmpty(text))
		{
			// Prepare the first lme
			lastMaterial = null;
			lines = new List<List<TextMesh>>();
			
			// Relies on the parsed text having at least one part whenever text is non-empty.
			HtmlTextPart currentTextPart = htmlText.text[0];
			HtmlTextPart lastTextPart = htmlText.text[0];
			
			StringBuilder stringBuilder = new StringBuilder();
			
			// Holds every fragment label created so far, newest on top. Backtracking pops from it,
			// so a label that has been split is never split again.
			Stack<TextMesh> words = new Stack<TextMesh>();
			
			int line = 0;
			
			NewLine(ref line);

			GameObject textHolder = NewTextMesh(Vector3.zero, line);
			TextMesh label = textHolder.GetComponent<TextMesh>();
			words.Push(label);
			
			label.font = currentTextPart.style.font;
			NewMaterial(currentTextPart.style, label.renderer);
			
			Vector3 textHolderPos = Vector3.zero;
            string lastWord = string.Empty;
            string currentWord = string.Empty;

			int wordIndex = -1;
			// length counts characters walked, so a short length lays out only a prefix of the
			// text.
			for(int i = 0; i < length; i++)
			{
				char currentChar = htmlText.GetChar(i, out currentTextPart);
				if(currentTextPart != lastTextPart)
				{
					// A part that starts with newLine breaks moves down that many line steps
					// before its first character. A style change without a break keeps writing
					// into the current label.
					if(currentTextPart.newLine > 0)
					{
						textHolderPos.x = 0;
						textHolderPos.y -= lineSpace*currentTextPart.newLine;

						NewLine(ref line);
						
                        textHolder.AddComponent<BoxCollider>().isTrigger = true;

						textHolder = NewTextMesh(textHolderPos, line);
						label = textHolder.GetComponent<TextMesh>();
						
						words.Push(label);
						label.font = currentTextPart.style.font;
						NewMaterial(currentTextPart.style, label.renderer);

						stringBuilder.Length = 0;
					}

					lastTextPart = currentTextPart;

                    if (label.text.EndsWith(" "))
                    {
                        stringBuilder.Append(" ");
                    }

                    stringBuilder.Append(currentChar);
                    label.text = stringBuilder.ToString();
				}
				else
				{
                    stringBuilder.Append(currentChar);
                    lastWord = stringBuilder.ToString();
                    label.text = lastWord;

                    // The right edge is measured from the root's position, so width is in world
                    // units from the left margin.
                    if (label.renderer.bounds.max.x - transform.position.x < width)
                    {
                        continue;
                    }

                    // The final character never triggers a wrap.
                    if(i == length - 1)
                    {
                        continue;
                    }
                    
                    textHolderPos.x = 0;

                    wordIndex = GetLastWordIndex(lastWord, stringBuilder.Length);
                    // A space in the current label: the text after it moves to a fresh line. If
                    // the space is the last character, the index equals the length, the label
                    // stays whole, and the new line starts empty.
                    if (wordIndex != -1)
                    {
                        currentWord = lastWord.Substring(wordIndex);
                        if(wordIndex != label.text.Length)
                        {
                            label.text = label.text.Remove(wordIndex);
                        }

                        stringBuilder.Length = 0;
                        stringBuilder.Append(currentWord);

                        textHolderPos.y -= lineSpace;

                        NewLine(ref line);

                        textHolder.AddComponent<BoxCollider>().isTrigger = true;

                        textHolder = NewTextMesh(textHolderPos, line);
                        label = textHolder.GetComponent<TextMesh>();
                        words.Push(label);

                        NewMaterial(currentTextPart.style, label.renderer);
                        label.font = currentTextPart.style.font;
                        label.text = stringBuilder.ToString();
                    }
                    else
                    {
                        // Save parent
                        GameObject parent = textHolder;
                        TextMesh oldText = label;
                        
                        TextMesh textObj = null;
                        Stack<TextMesh> stackWords = new Stack<TextMesh>();
                        // No space in the current label: earlier labels are searched, newest
                        // first. The first one with a space is split, its tail opens a new line,
                        // and the labels popped on the way are placed after that tail. If no label
                        // has a space, the last character is taken off the label and kept only in
                        // the builder.
                        while(true)
                        {
                            if(words.Count > 0)
                            {
                                textObj = words.Pop();
                                stackWords.Push(textObj);
                                wordIndex = GetLastWordIndex(textObj.text, textObj.text.Length);
                                if (wordIndex != -1)
                                {
                                    stackWords.Pop();

                                    currentWord = textObj.text.Substring(wordIndex);
                                    textObj.text = textObj.text.Substring(0, wordIndex);
                                    
                                    textHolderPos.y -= lineSpace;
                                    
                                    NewLine(ref line);
                                    
                                    textHolder.AddComponent<BoxCollider>().isTrigger = true;
                                    
                                    textHolder = NewTextMesh(textHolderPos, line);
                                    label = textHolder.GetComponent<TextMesh>();
                                    label.text = currentWord;
                                    textHolder.renderer.sharedMaterial = textObj.renderer.sharedMaterial;
                                    
                                    textHolderPos.x = label.renderer.bounds.max.x - transform.position.x;
                                    
                                    while(stackWords.Count > 0)
                                    {
                                        textObj = stackWords.Pop();
                                        textObj.transform.position = gameObject.transform.position + textHolderPos;
                                        textHolderPos.x = textObj.renderer.bounds.max.x - transform.position.x;
                                    }

                                    break;
                                }
                            }
                            else
                            {                                                
                                stringBuilder.Length = 0;

                                if (label.text.EndsWith(" "))
                                {
                                    stringBuilder.Append(" ");
                                }
                                
                                stringBuilder.Append(currentChar);
                                label.text = label.text.Remove(label.text.Length - 1);
                                
                                break;
                            }
                        }
                        
                        // Restaure parent
                        textHolder = parent;
                        label = oldText;
                    }
				}
			}
			
			// The last fragment gets its collider here, since colliders are otherwise added only
			// when a line is closed.
			if (textHolder.collider == null)
			{
				textHolder.AddComponent<BoxCollider>().isTrigger = true;
			}
			
			// prepare for the next call
			lastText = text;
			lastWidth = width;
			lastLineSpace = lineSpace;
			
			// Each NewLine call increments line, so this is the count of laid-out lines.
			nbLines = line;
			currentLine = 0;
		
			// Save the colors of all text meshes
            colors.Clear();
            // Keys of this map are also the set Show(bool) toggles.
            Array.ForEach(GetComponentsInChildren<TextMesh>(),
                delegate(TextMesh obj)
                   {
                       colors.Add(obj, obj.renderer.sharedMaterial.color);
                   });

			
			// Clean all if we need to
			if(lines.Count > maxLines)
			{
				// Lines past maxLines start hidden; Show(int) and Next page through them.
				for(int i = 0; i < lines.Count; i++)
				{
					bool show = i < maxLines;
					for(int j = 0; j < lines[i].Count; j++)
					{
                        lines[i][j].gameObject.active = show;
					}
				}
			}
			
			CalculateBounds();
            lastMaterial = null;
		}
	}
	
	public void ParseTextWithWordsAndTags()
	{
		ParseTextWithWordsAndTags(this.Length);
	}
	
    /// <summary>
    /// Create new mesh for our text
    /// </summary>
    /// <param name="style">The html style used to apply the mesh</param>
    /// <param name="render">The reference object to apply the mesh</param>
	private void NewMaterial(HtmlStyle style, Renderer render)
	{
        // If we are in edition mode we don't want to change everytime the html tag
        // It will destroy the source
        if (Application.isEditor && !Application.isPlaying)
        {
            // Each label gets its own copy of the prefab material, so one tag's colour does not
            // change the prefab.
            Material mat = new Material(prefabText.renderer.sharedMaterial);
            mat.color = style.color;
            render.material = mat;
        }
        else
        {

            // In play mode, reading render.material gives the renderer its own material instance.
            render.material.color = style.color;
            GameObject.DontDestroyOnLoad(render.sharedMaterial);
        }

        lastMaterial = render.sharedMaterial;
	}

    /// <summary>
    /// Prepare to save new line from our parser
    /// </summary>
    /// <param name="line">Reference to the line</param>
    private void NewLine(ref int line)
	{
        // Prepare our container
        line++;
        lines.Add(new List<TextMesh>());
	}

    /// <summary>
    /// On parse, it should be recevie a new text mesh
    /// </summary>
    /// <param name="offset"></param>
    /// <param name="line"></param>
    /// <returns>Reference point for the new text mesh</returns>
    private GameObject NewTextMesh(Vector3 offset, int line)
	{
        // Create and save new text mesh
        GameObject obj = GameObject.Instantiate(prefabText) as GameObject;

		// If not active, set as no visible
        if (!gameObject.active)
        {
            // Children of an inactive field start inactive so they stay hidden.
            obj.active = false;
        }

        // Make it's children of us
        obj.transform.parent = gameObject.transform;

        // Set position
        obj.transform.position = gameObject.transform.position + offset;

        // And save it
		lines[line - 1].Add(obj.GetComponent<TextMesh>());
        
        // Return it
		return obj;
	}
	
	
    /// <summary>
    /// Try to find the last word from the string
    /// </summary>
    /// <param name="text">Current text</param>
    /// <param name="startIndex">Start at this index</param>
    /// <returns>Return the last space index</returns>
	public static int GetLastWordIndex(string text, int startIndex)
	{
        // Returns the index just after the last space at or before startIndex, or -1. Index 0 is
        // never checked, and an empty string gives -1. For "ab cd" with startIndex 5, the search
        // starts at 4, finds the space at 2 and returns 3 ("cd").
        startIndex = Mathf.Min(startIndex, text.Length - 1);
        for (int i = startIndex; i > 0; i--)
        {
            if (text[i] == ' ')
            {
                return i + 1;
            }
        }

        return -1;
	}

	public void CalculateBounds()
    {
    }
	
	#region Mouse Input
	protected virtual void OnMouseDrag()
    {
		if(onMouseDragDelegate != null)
			onMouseDragDelegate();
	}
	
	protected virtual void OnMouseEnter()
    {
		if(onMouseEnterDelegate != null)
			onMouseEnterDelegate();
	}
	
	protected virtual void OnMouseExit()
    {
		if(onMouseExitDelegate != null)
			onMouseExitDelegate();
	}
	
	protected virtual void OnMouseOver()
    {
		if(onMouseOverDelegate != null)
			onMouseOverDelegate();
	}
	
	protected virtual void OnMouseDown()
    {
		if(onMouseDownDelegate != null)
			onMouseDownDelegate();
	}
	
	protected virtual void OnMouseUp()
    {
		if(onMouseUpDelegate != null)
			onMouseUpDelegate();
	}
	#endregion
	
    /// <summary>
    /// Try to modifiy the color of the textmesh
    /// It override the html tags
    /// </summary>
    /// <param name="color">New color</param>
	public void SetColor(Color color) {
		// Overrides every fragment's tag colour now; defaultColor takes effect again on the next
		// rebuild through Text.
		defaultColor = color;
		
		TextMesh[] texts = GetComponentsInChildren<TextMesh>();
		for(int i = 0, length = texts.Length; i < length; i++)
        {
			TextMesh text = texts[i];
            text.renderer.sharedMaterial.color = color;
		}
	}
	
	#region Debug draw function
    /// <summary>
    /// Just to draw the bounds of the text
    /// </summary>
	void OnDrawGizmosSelected() {
		
		CalculateBounds();
		
		Vector3 p1 = min;
		Vector3 p2 = new Vector3(min.x + width, min.y, max.z);
		Vector3 p3 = new Vector3(min.x + width, max.y, max.z);
		
		Vector3 p4 = new Vector3(min.x, max.y, min.z);
		
		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p3);
		Gizmos.DrawLine(p3, p4);
		Gizmos.DrawLine(p4, p1);
	}
	#endregion
	
    /// <summary>
    /// Apply new text
    /// </summary>
    /// <param name="t">New text</param>
    public void SetText(string t)
	{
		Text = t;
	}
	
    /// <summary>
    /// Display or hide the current level
    /// </summary>
    /// <param name="value">True to display, false the hide it</param>
	public void Show(bool value)
    {
        // A label truncated by Show(int) gets its full text back before visibility changes.
        if (clippedText != null)
        {
            if(clippedText.Second != null)
                clippedText.Second.text = clippedText.First;
		    clippedText = null;
        }

        foreach(TextMesh obj in colors.Keys)
		{
			if(obj != null)
			{
				if( obj.gameObject.active != value)
                {
					obj.gameObject.active = value;
				}
			}
		}
	}

    /// <summary>
    /// Display part of the string until nbChar
    /// </summary>
    /// <param name="nbChar">Number of character disaplyed</param>
    /// <returns>Return true if we display all characters from the source, false otherwise</returns>
    public bool Show(int nbChar)
    {
        // Shows only the current page, counting characters across its labels in order. The label
        // that crosses nbChar is cut and saved in clippedText, and all labels after it are hidden.
        // With "Hello " and "world" and nbChar 8, the first shows whole, the second becomes "wo",
        // and the result is false.
        int nb = 0;

        Show(false);
        bool notEnd = true;
        for (int i = Mathf.Min(currentLine + maxLines, lines.Count), j = currentLine; j < i; j++)
        {
            for (int k = 0; k < lines[j].Count; k++)
            {
                if (lines[j][k].gameObject.active != notEnd)
                {
                    lines[j][k].gameObject.active = notEnd;
                }

                if (notEnd)
                {
                    if (nbChar < nb + lines[j][k].text.Length)
                    {

                        clippedText = new Pair<string, TextMesh>(lines[j][k].text, lines[j][k]);
                        lines[j][k].text = lines[j][k].text.Substring(0, nbChar - nb);
                        notEnd = false;
                    }
                    else
                    {
                        nb += lines[j][k].text.Length;
                    }
                }
            }
        }
        return notEnd;
    }

    /// <summary>
    /// Clear all text meshes
    /// </summary>
    public void Clear()
    {
        // Inactive children are included, and each label's material is destroyed along with it.
        Array.ForEach(GetComponentsInChildren<TextMesh>(true),
        delegate(TextMesh obj)
        {
            DestroyImmediate(obj.renderer.sharedMaterial);
            DestroyImmediate(obj.gameObject);
        });
    }

    /// <summary>
    /// Set page resolution
    /// </summary>
    /// <param name="nb">New resolution</param>
    public void SetMaxLines(int nb)
    {
        maxLines = nb;
        CalculateBounds();
    }

    /// <summary>
    /// Indicate if we have another page
    /// </summary>
    /// <returns></returns>
    public bool HasNext()
    {
        // With nbLines 12, maxLines 5 and currentLine 5: 10 < 12, so one more page exists.
        return (currentLine + maxLines < nbLines);
    }

    /// <summary>
    /// Prepare the next page
    /// </summary>
    public void Next()
    {
        currentLine += maxLines;
        Vector3 pos = gameObject.transform.position;
        // Shifts the root by one page of line steps. With lineSpace -0.2 and maxLines 5, the root
        // moves by -1.0, and the line laid out at +1.0 lands where the first line was.
        pos.y += lineSpace * maxLines;
        gameObject.transform.position = pos;
        CalculateBounds();
    }

    private Material lastMaterial;

    /// <summary>
    /// Prepare animation for all textmeshs
    /// </summary>
    /// <param name="anim">Animation to run</param>
    /// <param name="wait">Time to wait after starting one textmesh</param>
    /// <returns></returns>
    public IEnumerator Animate(string anim, float wait)
    {
        int nbLinesInit = lines.Count;
        for(int i = 0; i < nbLinesInit; i++)
        {
            // Stops if the layout is rebuilt while the animation is running.
            if(lines.Count != nbLinesInit)
                break;
            
            foreach(TextMesh mesh in lines[i])
            {
                mesh.animation[anim].time = 0;
                mesh.animation.Play(anim);
            }

            // Each line's labels start together; with no wait, all lines start in the same frame.
            if(wait > float.Epsilon)
                yield return new WaitForSeconds(wait);
        }
        yield return null;
    }
}
