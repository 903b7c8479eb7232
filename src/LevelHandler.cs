using UnityEngine;
using System.Collections.Generic;
using System.IO;							//StringReader / StringWriter
using System.Globalization;					//for Parse() from Text

public class LevelHandler : MonoBehaviour 
{
	/// <summary>
	/// Level text format: line 1 is the name, line 2 the description, line 3
	/// "pingus,coins,treasures,seconds", line 4 the item count, then one line per item:
	/// "distance,height,type,consumable(1),value".
	/// </summary>
	public const char descriptionSeparator = ',';
	
	/// <summary>
	/// Range for the random item values made by Create(int) and Shuffle.
	/// </summary>
	const float MinValue = 0f;
	const float MaxValue = 25f;

	#region --- Nested structures ---
	public class Item
	{
		public int itemTypeIndex;
		public float positionAtDistance;
		public float positionAtHeight;
		public bool isConsumeable;		//need to store that bit of info for passing into item prefab script...
		public float value;
		public bool isConsumed;
		public int index;
		public ItemHandler inGameItem;	//reference to our handler script counterpart
	}
	
	//Condition Structure is read from file...
	public class LevelInfoHeader
	{
		public string name = "Some Level";
		public string description = "Collect X amount of X in X secs";
		public int pingusToPick;
		public int coinsToPick;
		public int treasuresToPick;
		public int timeLimit;
		public int itemCount;
	}

	#endregion
	#region --- Members ---
	//Loaded our created level def from file or control script
	Item[] _items;
	float _distanceOffset;
	float _maxDistanceDelta;
	int _iterator;
	LevelInfoHeader _levelInfo;

	public ItemHandler[] itemPrefabs;
	
	//Hardset Default data, overwriteable with LevelLoader
	public int defaultItemCount = 20;
	public float maxDistance = 400f;
	public float heightShift;						//level height modifier, to check mods on start-end...
	public float maxHeightRange;
	public bool AutoLoop;							//level out-of-bound check - creates another copy of Level...
	public bool readPrefabProperties = false;
	
	#endregion
	#region --- Static Functions ---
	
	//Return the header if it could be parsed, null if it failed
	public static LevelInfoHeader GetLevelInfoHeader(TextAsset levelAsset)
	{
		// Returns null when the asset is null or any header line is missing or fails to parse.
		LevelInfoHeader levelInfo = new LevelInfoHeader();
		if (levelAsset != null)
		{
			StringReader reader = new StringReader(levelAsset.text); 
			string textLine;
			
			levelInfo.name = textLine = reader.ReadLine(); 
			if (textLine != null)
			{	if ((levelInfo.description = reader.ReadLine()) != null)
				{	textLine = null;
					if ((textLine = reader.ReadLine()) != null)
					{
						string[] condTokens = textLine.Split(LevelHandler.descriptionSeparator);
						// A condition line with fewer than four fields returns null; the && chain
						// stops at the first parse that fails.
						if (condTokens.Length >= 4 && int.TryParse(condTokens[0], NumberStyles.Any, CultureInfo.InvariantCulture, out levelInfo.pingusToPick) 
						&& int.TryParse(condTokens[1], NumberStyles.Any, CultureInfo.InvariantCulture, out levelInfo.coinsToPick) 
						&& int.TryParse(condTokens[2], NumberStyles.Any, CultureInfo.InvariantCulture, out levelInfo.treasuresToPick) 
						&& int.TryParse(condTokens[3], NumberStyles.Any, CultureInfo.InvariantCulture, out levelInfo.timeLimit) 
						&& int.TryParse(reader.ReadLine(), NumberStyles.Any, CultureInfo.InvariantCulture, out levelInfo.itemCount))
						{
							return levelInfo;
						}
					}
				}
			}
		}
		return null;
	}
	#endregion
	#region --- Public Functions (Generate, Rewind, Iterate) ---
	
	public void Create(TextAsset levelAsset)
	{
		_levelInfo = new LevelInfoHeader();
		if (levelAsset != null)
		{
			StringReader reader = new StringReader(levelAsset.text); 
			string textLine;
			
			_levelInfo.name = textLine = reader.ReadLine(); 
			if (textLine == null)
			{	Debug.Log("LevelCreation: error reading level name...");
			}
			else
			{	if ((_levelInfo.description = reader.ReadLine()) == null)
					Debug.Log("LevelCreation: error reading level description...");
				else
				{	textLine = null;
					if ((textLine = reader.ReadLine()) == null)
						Debug.Log("LevelCreation: error in level-description reading in condition line.");
					else
					{
						string[] condTokens = textLine.Split(LevelHandler.descriptionSeparator);
						if (condTokens.Length >= 4 && int.TryParse(condTokens[0], NumberStyles.Any, CultureInfo.InvariantCulture, out _levelInfo.pingusToPick) 
						&& int.TryParse(condTokens[1], NumberStyles.Any, CultureInfo.InvariantCulture, out _levelInfo.coinsToPick) 
						&& int.TryParse(condTokens[2], NumberStyles.Any, CultureInfo.InvariantCulture, out _levelInfo.treasuresToPick) 
						&& int.TryParse(condTokens[3], NumberStyles.Any, CultureInfo.InvariantCulture, out _levelInfo.timeLimit) 
						&& int.TryParse(reader.ReadLine(), NumberStyles.Any, CultureInfo.InvariantCulture, out _levelInfo.itemCount))
						{
							string strItemLine = null;
							// maxDistance is rebuilt from the file as the largest item distance.
							maxDistance = 0f;
							_items = new Item[_levelInfo.itemCount];
							
							//cache prefab scripts, if user choose to read information from prefabs directly (no hardcode)
							ItemHandler[] itemHandlerCach = new ItemHandler[itemPrefabs.Length];
							
							if (readPrefabProperties)
							{
								for(int i = 0; i < itemPrefabs.Length; ++i)
								{
									itemHandlerCach[i] = itemPrefabs[i].GetComponent<ItemHandler>();
								}
							}

							int j;
							//enforce count self, even if level does not provide info, whatever...
							for(j = 0; j < _levelInfo.itemCount; ++j)
							{
								if ((strItemLine = reader.ReadLine()) != null)
								{
									string[] strTokens = strItemLine.Split(LevelHandler.descriptionSeparator);
									try 
									{
									_items[j] = new Item();
									_items[j].positionAtDistance = float.Parse(strTokens[0], CultureInfo.InvariantCulture);
									if (_items[j].positionAtDistance > maxDistance) maxDistance = _items[j].positionAtDistance;
									_items[j].positionAtHeight = float.Parse(strTokens[1], CultureInfo.InvariantCulture);
									_items[j].itemTypeIndex = int.Parse(strTokens[2], CultureInfo.InvariantCulture);
									// Only the digit 1 means consumable; every other number means
									// not.
									_items[j].isConsumeable = (int.Parse(strTokens[3], CultureInfo.InvariantCulture) == 1) ? true : false;
									_items[j].value = float.Parse(strTokens[4], CultureInfo.InvariantCulture);
									_items[j].isConsumed = false;	//overwritten by level control (Refill)
									_items[j].index = j;	//memorize for index access
									
									//if user choose to DYNAMICALLY READ values from prefab...
									if (readPrefabProperties)
									{
										int p = _items[j].itemTypeIndex;
										// With readPrefabProperties set, the prefab's consumable
										// flag and value replace the file's, but only for a type
										// index that maps to a prefab.
										if (p >= 0 && p < itemHandlerCach.Length && itemHandlerCach[p])
										{
											_items[j].isConsumeable = itemHandlerCach[p].isConsumeable;
											_items[j].value = itemHandlerCach[p].value;
										}
									}
									}
									catch { Debug.Log("LevelCreation: error parsing level item entry, line #" + (j + 1)); }
								}
								else
								{	
									Debug.Log("LevelCreation: error in level-description, line #" + (j + 1));
									break;
								}
							}
							System.Array.Resize(ref _items, j);
							//fix distance for infinite loop 
							if (j > 0) 
							{
								// The gap added when looping is the last item's distance spread
								// over the item count: for example, a distance of 400 with 20
								// items gives 20.
								_maxDistanceDelta = _items[j - 1].positionAtDistance / _levelInfo.itemCount;
							}
						}
						else Debug.Log("LevelCreation: error in level-description parsing condition line.");
					}
				}
			}
		}
	}
	
	//read Editor Item Hierarchy and add to special-behaviour-level-handler...
	public void Create(LevelEditorLevelInfo editorInfo)
	{
		_levelInfo = new LevelInfoHeader();
		_levelInfo.name = editorInfo.levelName;
		_levelInfo.description = editorInfo.levelDescription;
		_levelInfo.pingusToPick = editorInfo.pingusToPick;
		_levelInfo.coinsToPick = editorInfo.coinsToPick;
		_levelInfo.treasuresToPick = editorInfo.treasuresToPick;
		_levelInfo.timeLimit = Mathf.RoundToInt(editorInfo.condTimeLimit);
		
		List<Item> items = new List<Item>();
		ItemHandler hItem;
		foreach (Transform child in editorInfo.GetComponentsInChildren<Transform>())
		{	
			//exclude grandchildren, passed items, etc...
			hItem = child.GetComponent<ItemHandler>();
			// Only direct children on the items layer are taken; GetComponentsInChildren also
			// returns the root and grandchildren.
			if (hItem && child.gameObject.layer == GameController.instance.itemsLayer && child.transform.parent == editorInfo.transform)
			{
				Item item = new Item();
				item.positionAtDistance = hItem.transform.position.x;
				item.positionAtHeight = hItem.transform.position.y;
				item.itemTypeIndex = hItem.editorItemTypeIndex;
				item.isConsumeable = hItem.isConsumeable;
				item.value = hItem.value;
				item.isConsumed = false;							//always set at creation...
				// The index is the order of the child list, not order by position.
				item.index = items.Count;
				items.Add(item);
			}
			_items = items.ToArray();
		}
	}
	
	public void Create()
	{
		//hardcoded standart creation routine 
		Create(defaultItemCount);
	}
	public void Create(int count)
	{
		//hardcoded standart creation routine 
		_levelInfo = new LevelInfoHeader();
		float dist = 0f;
		_iterator = 0;
		// Each item lies between 0.2 and the delta past the one before it: maxDistance 400 with 20
		// items gives steps of up to 20.
		_maxDistanceDelta = maxDistance / count;
		_items = new Item[count];
		for (int i = 0; i < count; ++i)
		{
			_items[i] = new Item();
			_items[i].itemTypeIndex = Random.Range(0, itemPrefabs.Length);
			_items[i].positionAtHeight = Random.Range (-maxHeightRange, maxHeightRange);
			_items[i].positionAtDistance = Random.Range(dist + 0.2f, dist + _maxDistanceDelta);
			_items[i].value = Random.Range(MinValue, MaxValue);
			//save prev for next creation step and incoming assertion
			dist = _items[i].positionAtDistance;			
		}
	}
	

	public int itemCount
	{
		get { return _items.Length; }
	}
	
	public int itemPrefabsCount
	{
		get { return itemPrefabs.Length; }
	}
	
	public float distanceOffset
	{
		get { return _distanceOffset; }
	}

	public string levelName
	{
		get { return _levelInfo.name; }
	}
	
	public string levelDescription
	{
		get { return _levelInfo.description; }
	}
	
	public int pingusToPick
	{
		get 
		{  
			if (_levelInfo != null) return _levelInfo.pingusToPick;
			return -1;
		}
	}
	
	public int coinsToPick
	{
		get 
		{  
			if (_levelInfo != null) return _levelInfo.coinsToPick;
			return -1;
		}
	}

	public int treasuresToPick
	{
		get 
		{  
			if (_levelInfo != null) return _levelInfo.treasuresToPick;
			return -1;
		}
	}

	public int timeLimit
	{
		get 
		{  
			if (_levelInfo != null) return _levelInfo.timeLimit;
			return -1;
		}
	}
	
	//Item element controlling
	public void Rewind()
	{	
		_distanceOffset = 0f;
		_iterator = 0;
	}
	
	public void RefillConsumed()
	{
		if (_items != null)
		{
			foreach (Item item in _items)
			{
				item.isConsumed = false;
			}
		}
	}
	
	public void SetItemConsumed(int idx, bool flag)
	{
		// Out-of-range indices and items that are not consumable are ignored.
		if (idx >= 0 && idx < _items.Length && _items[idx].isConsumeable) _items[idx].isConsumed = flag;
	}
	
	public Item NextItem()
	{	//Memorize and return current element or null if no further elements...
		// Returns items in order; at the end, AutoLoop moves the offset past the last item plus
		// one delta and starts again at item 0. Otherwise it returns null.
		if (_iterator < _items.Length)
		{
			_iterator++;
			return _items[_iterator - 1]; 
		}
		else if (AutoLoop && _items.Length > 0)
		{	//let loop iterate 
			_distanceOffset += (_items[_iterator - 1].positionAtDistance + _maxDistanceDelta);
			_iterator = 1;
			return _items[_iterator - 1];
		}
		return null;
	}
	
	static int CompareDistance(ItemHandler x, ItemHandler y)
	{
		float i = x.transform.position.x;
		float j = y.transform.position.x;
		return i < j ? -1 : i > j ? 1 : 0;
	}
	 
	
	//Note: Shuffle() is a simple redo of create, random would be better but thats's not good for playability...
	public void Shuffle(int typecount, float balance)
	{
		float dist = 0f;
		for (int i = 0; i < _items.Length; ++i)
		{
			// Shuffle keeps the item count but redraws every field; each step starts 2 past the
			// previous item, and _maxDistanceDelta must already be set by a Create.
			_items[i].itemTypeIndex = Random.Range(0, typecount);
			_items[i].positionAtHeight = Random.Range (-maxHeightRange, maxHeightRange);
			_items[i].positionAtDistance = Random.Range(dist, dist + _maxDistanceDelta);
			_items[i].value = Random.Range(MinValue, MaxValue);
			//save prev for next creation step and incoming assertion
			dist = 2f + _items[i].positionAtDistance;
		}
	}

	#endregion
}
