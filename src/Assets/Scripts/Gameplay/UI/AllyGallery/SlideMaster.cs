using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// SlideMaster displays a series of game objects in a adjustable space with a sliding feature
/// </summary>
public class SlideMaster : MonoBehaviour
{
	#region Private Variables
	/// <summary>
	/// The object to slide
	/// </summary>
	public GameObject slider;
	
	/// <summary>
	/// Speed of the sliding in unit per second
	/// </summary>
	private int m_speed;
	/// <summary>
	/// How many shows at a time
	/// </summary>
	private int m_numPerScreen;
	/// <summary>
	/// Distance between the objects
	/// </summary>
	private float m_objectGap;
	/// <summary>
	/// The distance which the slider to slides horizontally
	/// </summary>
	private float m_distance2Slide;
	/// <summary>
	/// The distance left to slide
	/// </summary>
	private float m_distanceLeft;
	
	/// <summary>
	/// Object's rect.
	/// </summary>
	private Rect m_objectSize;
	
	/// <summary>
	/// Contains all the slide categories
	/// </summary>
	public Dictionary<string, List<GameObject>> m_gameObjects;
	/// <summary>
	/// The store the slider layer objects
	/// </summary>
	private Dictionary<string, GameObject> m_sliderLayers;
	/// <summary>
	/// Current starting index on the screen
	/// </summary>
	private int m_currentIndex;
	
	/// <summary>
	/// The direction of the sliding
	/// </summary>
	private SlideMode m_currentDirection;
	/// <summary>
	/// The current category.
	/// </summary>
	string m_currentCategory;
	/// <summary>
	/// The if it is sliding.
	/// </summary>
	private bool m_sliding;
	/// <summary>
	/// The if it is easing, will make it less jerky at the end
	/// </summary>
	private bool m_easing;
	#endregion
	#region Public Attributes

	/// <summary>
	/// Index of the first object on screen
	/// </summary>
	public int CurrentIndex
	{
		get {return m_currentIndex; }
	}
	/// <summary>
	/// Current Category that is selected
	/// </summary>
	public string CurrentCategory
	{
		get { return m_currentCategory; }
	}
	/// <summary>
	/// Flag to see if it is sliding
	/// </summary>
	public bool Sliding
	{
		get {return m_sliding;}
	}
	

	#endregion
	
	#region Mono
	void Start () {
	}
	
	/// <summary>
	/// Destroys every slide object, every layer and the slider. The dictionaries are nulled, so
	/// isSlidePossible and ContainCategory return false afterwards.
	/// </summary>
	public void DestroyScript()
	{
		if(m_gameObjects != null)
		{
			foreach (KeyValuePair<string, List<GameObject>> goList in m_gameObjects)
			{
				foreach(GameObject go in goList.Value)
				{
					Destroy(go);
				}
			}
			m_gameObjects.Clear();
			m_gameObjects = null;
		}
		
		if(m_sliderLayers != null)
		{
			foreach (KeyValuePair<string, GameObject> go in m_sliderLayers)
			{
				Destroy(go.Value);
			}
			m_sliderLayers.Clear();
			m_sliderLayers = null;
		}
		Destroy(slider);
	}
	
	void Update () {
		float moveDist =0f;
		bool hasReached = false;
		
		if(m_sliding)
		{
			float slideSpeedScalar = 1f;
			// Goes from 1 at the start of a slide to 0 on arrival.
			float normalizedDistLeft = m_distanceLeft/m_distance2Slide;
			
			moveDist = m_speed * Time.deltaTime;
			
			// Eases only in the second half: at 0.25 left the speed is halved. Below 0.01 it
			// returns to full speed so the slide cannot crawl toward zero forever.
			if(normalizedDistLeft <= 0.5f && m_easing) // easing the movement
			{
				if(normalizedDistLeft >= 0.01f)
					slideSpeedScalar = normalizedDistLeft/0.5f;
				else
					slideSpeedScalar = 1f ;
			}
			
			moveDist = moveDist * slideSpeedScalar;
			
			// Clamps the last step to exactly the remaining distance, keeping its sign, and marks
			// arrival.
			if(Math.Abs(moveDist) >= m_distanceLeft)
			{
				moveDist = m_distanceLeft * (moveDist/Math.Abs(moveDist));
				hasReached=true;
			}
			
			m_distanceLeft -=moveDist;
					
			switch(m_currentDirection)
			{
			case SlideMode.LEFT:
				// LEFT moves the slider toward +x to bring lower indices into view; RIGHT moves it
				// toward -x.
				slider.transform.Translate(moveDist ,0 ,0);
			break;
			case SlideMode.RIGHT:
				slider.transform.Translate(-moveDist,0 ,0);
			break;
			}
								
			// On arrival, hides the page that just left the screen, then moves the index by one
			// page.
			if(hasReached)
			{	
				m_sliding = false;
					
				switch(m_currentDirection)
				{
				case SlideMode.LEFT:
					for(int count = m_currentIndex; count < (m_currentIndex + m_numPerScreen); count++)
					{
						if(count < m_gameObjects[m_currentCategory].Count)
						{
							m_gameObjects[m_currentCategory][count].SetActiveRecursively(false);
						}
					}
				
					m_currentIndex-=m_numPerScreen;
				break;
				case SlideMode.RIGHT:
					for(int count = m_currentIndex; count < (m_currentIndex + m_numPerScreen); count++)
					{
						if(count < m_gameObjects[m_currentCategory].Count)
						{
							m_gameObjects[m_currentCategory][count].SetActiveRecursively(false);
						}
					}
					
					m_currentIndex+=m_numPerScreen;
				break;
				}
			}
		}
	}

	#endregion
	/// <summary>
	/// Activates the slider game objects
	/// </summary>
	public void SetActive(bool onOff)
	{
		// Turning on re-enters the current category at position 0 with a fade. Turning off passes
		// a name with no category, which only hides the current layer.
		if(onOff)
			SwitchCategory(m_currentCategory,false,true,true);
		else
			SwitchCategory("",true,true,false);
	}
		
	/// <summary>
	/// Init the specified numPerScreen, objectSize, objectGap, easing.
	/// </summary>
	/// <param name='numPerScreen'>
	/// Object per screen.
	/// </param>
	/// <param name='objectSize'>
	/// Axis alligned bounding box size of all the objects that will be loaded into the class.
	/// </param>
	/// <param name='objectGap'>
	/// Distance between each two objects.
	/// </param>
	/// <param name='easing'>
	/// Easing at the end of the movements.
	/// </param>
	public void Init(int  numPerScreen, Rect objectSize, float objectGap, bool easing)
	{
		// Resets the index and settings but keeps existing categories and objects.
		m_easing = easing;
		m_sliding = false;
		m_numPerScreen = numPerScreen;
		m_currentIndex = 0;
		m_objectGap = objectGap;
		m_objectSize = objectSize;
	}
	
	/// <summary>
	/// Creates a slide category.
	/// </summary>
	/// <param name="goType">
	/// Category.
	/// </param>
	public void	CreateSlideCategory(string goType)
	{
		// The first category ever created becomes current; layers for later ones start inactive.
		if(m_gameObjects == null)
		{
			m_gameObjects = new Dictionary<string, List<GameObject>>();
			m_sliderLayers = new Dictionary<string, GameObject>();
			m_currentCategory = goType;
		}

		if(! m_gameObjects.ContainsKey(goType))
		{
			m_gameObjects.Add(goType ,new List<GameObject>());
				
			GameObject tempGORef = new GameObject(goType);
			// Each category has a layer under the slider at its local origin, so moving the slider
			// moves every category.
			tempGORef.transform.parent = slider.transform;
			tempGORef.transform.localPosition = new Vector3(0,0,0);
			m_sliderLayers.Add(goType ,tempGORef);
			if(goType != m_currentCategory)
				tempGORef.active = false;
		}
	}
	
	/// <summary>
	/// Adds the game objects. Automatically assumes start of list.
	/// </summary>
	/// <param name='go'>
	/// Game Objects
	/// </param>
	/// <param name='goType'>
	/// Category
	/// </param>
	public void AddGameObjects(GameObject go, string goType)
	{
		if(m_gameObjects == null)
		{
			m_gameObjects = new Dictionary<string, List<GameObject>>();
			m_sliderLayers = new Dictionary<string, GameObject>();
			m_currentCategory = goType;
		}
		CreateSlideCategory(goType);
		
		// Appends in call order, which becomes slide order. Positions are set only by SetupLayers.
		m_gameObjects[goType].Add(AddGOToSlider(go,goType));
	}
	/// <summary>
	/// Removes the game object.
	/// </summary>
	/// <param name="go">
	/// Game Object to remove.
	/// </param>
	/// <param name="goType">
	/// Category.
	/// </param>
	public void RemoveGameObject(GameObject go, string goType)
	{
		// IndexOf gives -1 for an unknown object, and RemoveGameObjectAt ignores it.
		int index = m_gameObjects[goType].IndexOf(go);
		RemoveGameObjectAt(index, goType);
	}
	/// <summary>
	/// Removes the game object.
	/// </summary>
	/// <param name="index">
	/// Index to remove.
	/// </param>
	/// <param name="goType">
	/// Category.
	/// </param>
	public void RemoveGameObjectAt(int index, string goType)
	{
		if(index < m_gameObjects[goType].Count && index >=0)
		{
			GameObject go = m_gameObjects[goType][index];
			m_gameObjects[goType].RemoveAt(index);
			// Detaches the object and pushes it 4000 back in z so it vanishes at once, then
			// destroys it after one second.
			go.transform.parent = null;
			go.transform.Translate(0, 0, -4000);
			
			Destroy(go, 1);
			
			// If the removal empties the current page, steps back one page. Example: 5 objects,
			// index 4, remove one; the count is now 4, so the index drops to 2 and the slider
			// moves +1120.
			if(goType == m_currentCategory && m_currentIndex > 0 && m_currentIndex >= m_gameObjects[goType].Count)
			{
				m_currentIndex-=m_numPerScreen;
				slider.transform.Translate((m_objectSize.width+m_objectGap)*m_numPerScreen,0,0);
			}
			
			SetupLayers(false);
		}
	}
	
	/// <summary>
	/// Switchs the category.
	/// </summary>
	/// <param name="goType">
	/// Category.
	/// </param>
	/// <param name="hideCurrentIfNotFound">
	/// Hides the current if not found.
	/// </param>
	/// <param name="resetPos">
	/// Reset position to 0 if not found.
	/// </param>
	/// <param name="useFade">
	/// Use fade if it is found.
	/// </param>
	public void	SwitchCategory(string goType, bool hideCurrentIfNotFound, bool resetPos, bool useFade)
	{
		// Ignored during a slide, so the index and slider position cannot change mid-move.
		if(!m_sliding)
		{
			if(isCategoryPresent(goType))
			{
				m_sliderLayers[m_currentCategory].SetActiveRecursively(false);
				
				m_currentCategory = goType;
				
				m_sliderLayers[m_currentCategory].SetActiveRecursively(true);
				
				if(resetPos || m_gameObjects[m_currentCategory].Count == 0)
				{
					slider.transform.localPosition = new Vector3(0,0,0);
					m_currentIndex = 0;
				}
				else if(m_currentIndex >= m_gameObjects[m_currentCategory].Count)
				{
					// Pages to step back. Example: index 6, count 3, 2 per screen gives (6-3)/2+1
					// = 2, so the index becomes 2.
					int pages = (m_currentIndex - m_gameObjects[m_currentCategory].Count)/m_numPerScreen + 1;
					m_currentIndex-=m_numPerScreen*pages;
					float distance = (m_objectSize.width+m_objectGap)*m_numPerScreen*pages;
					slider.transform.Translate(distance,0,0);
				}
				SetupLayers(useFade);
			}
			else if(hideCurrentIfNotFound)
			{
				m_sliderLayers[m_currentCategory].SetActiveRecursively(false);
			}
		}
	}
		
	/// <summary>
	/// Determams whether the category exist.
	/// </summary>
	/// <returns>
	/// true if present otherwise false.
	/// </returns>
	/// <param name="goType">
	/// Category.
	/// </param>
	public bool	isCategoryPresent(string goType)
	{
		if(m_gameObjects != null)
		{
			foreach (KeyValuePair<string, List<GameObject>> goList in m_gameObjects)
			{
				if(goList.Key == goType)
					return true;			
			}
		}
		return false;
	}
	/// <summary>
	/// Removes all th GO.
	/// </summary>
	public void	RemoveAllGO()
	{
		if(m_gameObjects != null)
		{
			foreach (KeyValuePair<string, List<GameObject>> goList in m_gameObjects)
			{
				foreach(GameObject go in m_gameObjects[goList.Key])
				{
					// DestroyImmediate removes the objects now; the lists are emptied but
					// categories and layers remain.
					GameObject.DestroyImmediate(go);
				}
				goList.Value.Clear();
			}
		}	
	}	
	/// <summary>
	/// Sets up all the layers.
	/// </summary>
	/// <param name="useFade">
	/// Use fade.
	/// </param>
	public void SetupLayers(bool useFade)
	{
		// Skipped while sliding, because it would reset positions the slide is moving.
		if(!m_sliding)
		{
			float distance = m_objectSize.width + m_objectGap;
			
			if(m_gameObjects != null)
			{
				foreach (KeyValuePair<string, List<GameObject>> goList in m_gameObjects)
				{
					for(int count = 0; count < m_gameObjects[goList.Key].Count; count++)
					{
						GameObject go = m_gameObjects[goList.Key][count];
						
						go.SetActiveRecursively(true);
						
						// x = (width + gap) * index, so 560 apart for the gallery, placed 0.5 in
						// front along z.
						go.transform.localPosition = new Vector3(distance*count,0,-0.5f);
						
						// Every object is hidden first; only the current category's page [index,
						// index + per screen) is shown again.
						go.SetActiveRecursively(false);
						
						if(goList.Key != m_currentCategory)
						{
							//invisible
							go.SetActiveRecursively(false);
						}
						else if(count < m_currentIndex)
						{
							//invisible
							go.SetActiveRecursively(false);
						}
						else if(count >= m_currentIndex && count < (m_currentIndex+m_numPerScreen))
						{
							//visible
							go.SetActiveRecursively(true);
							
							if(useFade)
							{
								// Sets alpha to 0 on each renderer's own material instances, then
								// iTween fades them to 1 over 0.5 s.
								float fadeAmnt = 0f;
								Renderer[] rendererPool = go.GetComponentsInChildren<Renderer>(true);
								foreach (Renderer r in rendererPool)
								{
									if (r != null && r.sharedMaterial != null)
									{
										foreach(Material m in r.materials)
										{
											Color c = m.color;
											c.a = fadeAmnt;
											m.color = c;
										}
									}
								}
								
								iTween.FadeTo(go, 1, 0.5f);
							}
						}
						else
						{
							go.SetActiveRecursively(false);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Slides the G objects.
	/// </summary>
	/// <param name="sDirect">
	/// Direction of the sliding
	/// </param>
	/// <param name="speed">
	/// Speed of the sliding
	/// </param>
	/// <param name="noSlide">
	/// Snap it to position instead of sliding.
	/// </param>
	public void SlideGObjects(SlideMode sDirect, int speed, bool noSlide)
	{
		if(!isSlidePossible(sDirect))
		{
			Debug.Log("Can't go that direction!!! Call isSlidePossible before SlidingGObject");
			return;
		}
		
		// A call made during a slide is dropped.
		if(!m_sliding)
		{
			m_speed = speed;
			m_currentDirection = sDirect;
			float distance = m_objectSize.width + m_objectGap;
			
			m_distance2Slide = distance * m_numPerScreen;
			m_distanceLeft = 	m_distance2Slide;
			
			if(!noSlide)
			{
				switch(sDirect)
				{
				case SlideMode.LEFT:
					// Shows the previous page so it is visible while moving in. The lower bound
					// holds because isSlidePossible requires index - per screen >= 0.
					for(int count = m_currentIndex; count >= (m_currentIndex - m_numPerScreen); count --)
					{
						if(count < m_gameObjects[m_currentCategory].Count)
						{
							m_gameObjects[m_currentCategory][count].SetActiveRecursively(true);
						}
					}
				break;
				case SlideMode.RIGHT:
					// Shows the next page; objects past the end of the list are skipped.
					for(int count = m_currentIndex + m_numPerScreen; count < (m_currentIndex + m_numPerScreen*2); count ++)
					{
						if(count < m_gameObjects[m_currentCategory].Count)
						{
							m_gameObjects[m_currentCategory][count].SetActiveRecursively(true);
						}
					}
				break;
				}
				
				m_sliding = true;
			}
			else
			{
				// Snap mode: hides the current page, jumps a full page, shows the new page and
				// updates the index at once.
				for(int count = m_currentIndex; count < (m_currentIndex + m_numPerScreen); count++)
				{
					if(count < m_gameObjects[m_currentCategory].Count)
					{
						m_gameObjects[m_currentCategory][count].SetActiveRecursively(false);
					}
				}
				
				switch(sDirect)
				{
				case SlideMode.LEFT:
					slider.transform.Translate(m_distance2Slide,0,0);
				
					for(int count = m_currentIndex-1; count >= (m_currentIndex- m_numPerScreen); count --)
					{
						if(count < m_gameObjects[m_currentCategory].Count)
						{
							m_gameObjects[m_currentCategory][count].SetActiveRecursively(true);
						}
					}
				
					m_currentIndex-=m_numPerScreen;
				break;
				case SlideMode.RIGHT:
					slider.transform.Translate(-m_distance2Slide,0,0);
				
					for(int count = m_currentIndex + m_numPerScreen; count < (m_currentIndex + m_numPerScreen*2); count ++)
					{
						if(count < m_gameObjects[m_currentCategory].Count)
						{
							m_gameObjects[m_currentCategory][count].SetActiveRecursively(true);
						}
					}
					
					m_currentIndex+=m_numPerScreen;
				break;
				}
			}
		}
	}
	/// <summary>
	/// Determines whether the slider is possible in that direction.
	/// </summary>
	/// <returns>
	/// true if slide is possible
	/// </returns>
	/// <param name="direction">
	/// Direction.
	/// </param>
	public bool isSlidePossible(SlideMode direction)
	{
		
		if(m_gameObjects == null)
			return false;
		
		if(m_gameObjects.Count == 0 || !m_gameObjects.ContainsKey(m_currentCategory))
			return false;
		
		switch(direction)
		{
		case SlideMode.LEFT:
			// LEFT needs a whole page before the current index.
			return ((m_currentIndex - m_numPerScreen) >= 0);
		case SlideMode.RIGHT:
			// RIGHT needs at least one object past the current page. Example: 8 objects, 2 per
			// screen, index 6 gives 8 < 8, so false.
			return ((m_currentIndex + m_numPerScreen) < m_gameObjects[m_currentCategory].Count);
		}
		return false;
	}
	/// <summary>
	/// Determines whether the slider contains the category.
	/// </summary>
	/// <returns>
	/// true if category exists
	/// </returns>
	/// <param name="cat">
	/// Category.
	/// </param>
	public bool ContainCategory(string cat)
	{
		if(m_gameObjects == null)
			return false;
		
		if(m_gameObjects.Count == 0)
			return false;
		
		return m_gameObjects.ContainsKey(cat);
	}
	/// <summary>
	/// Gets the current G.
	/// </summary>
	/// <returns>
	/// The current G.
	/// </returns>
	public List<GameObject>	GetCurrentGOList()
	{
		if(m_gameObjects != null)
			return m_gameObjects[m_currentCategory];
		else
			return null;
	}
	#region Private Methods
	/// <summary>
	/// Adds the GO to a slider layer.
	/// </summary>
	/// <returns>
	/// The GameObject.
	/// </returns>
	/// <param name='go'>
	/// GameObject.
	/// </param>
	/// <param name='goType'>
	/// CATEGORY.
	/// </param>
	private GameObject AddGOToSlider(GameObject go, string goType)
	{
		go.transform.parent = m_sliderLayers[goType].transform;
		
		// Ends with the object and all its children active, whatever their state before.
		go.SetActiveRecursively(false);
		go.SetActiveRecursively(true);
		
		return go;
	}
	#endregion
}
