/*
 * Animates a grid of neon lamps, held in one flat list indexed by cell, by starting coroutines
 * that fade each lamp's two glow children to white and back to black. Start collects the lamps,
 * loads named on/off patterns from an XML resource, then starts the first pattern. Each pattern
 * coroutine lights cells directly, along a direction via FindNeighbor, or from a parsed pattern,
 * and when it finishes it starts the next pattern. The sequence therefore chains forever: a fixed
 * test pattern in the editor, otherwise a random one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class NeonPatternMaker : MonoBehaviour
{
    /// <summary>
    /// Diagonal directions are resolved in FindNeighbor as two straight steps, vertical first, then
    /// horizontal.
    /// </summary>
    private enum NEON_DIRECTION
    {
        UP,
        RIGHT,
        DOWN,
        LEFT,
        UP_RIGHT,
        DOWN_RIGHT,
        DOWN_LEFT,
        UP_LEFT
    }
    public GameObject neonRoot;

	/// <summary>
	/// In the editor, a value of 0 or more makes that pattern index play first and then repeat
	/// instead of random ones.
	/// </summary>
	public int TestPatternIndex = -1;

    /// <summary>
    /// Filled in Start, so that a cell index maps to its lamp object.
    /// </summary>
    private List<GameObject> neons;
	private bool[] dirtyChecker;
	public Dictionary<string, bool[]> patterns;

	/// <summary>
	/// FindNeighbor treats rows as the number of cells per row and cols as the number of rows; the
	/// 7x7 default gives 49 cells, indexed 0 to 48.
	/// </summary>
	public int rows = 7;
	public int cols = 7;

	/// <summary>
	/// The next pattern is picked from 0 to patternCount-1, which matches switch cases 0 through
	/// 13.
	/// </summary>
	int patternCount = 14;

	// Use this for initialization
	void Start()
    {
		// Turns off any iTween components found under this object before patterns start driving
		// the lamps.
		iTween[] tweens = GetComponentsInChildren<iTween> ();
		foreach (var tween in tweens) 
		{
			tween.enabled = false;
		}
        
        neons = new List<GameObject>();

		dirtyChecker = new bool[rows*cols];
		for(int i=0; i<rows*cols; ++i)
        {
			// Lamps are looked up by a three-digit zero-padded name under neonRoot, so cell 5 is
			// "dama005".
			neons.Add(neonRoot.transform.FindChild("dama"+string.Format("{0:000}", i)).gameObject);
			dirtyChecker[i] = false;
        }

		// This must run before any pattern plays, because several cases and IPlayString look up
		// entries in patterns.
		ParsePatternXml ();

		if (Application.isEditor && TestPatternIndex >= 0)
		{
			PlayPattern (TestPatternIndex);
		}
		else
		{
			PlayPattern (0);
		}
	}

	void ResetDirty()
	{
		for (int i = 0; i < rows*cols; ++i)
		{
			dirtyChecker [i] = false;
		}
	}

	public void PlayString(string text)
	{
		StartCoroutine (IPlayString (text));
	}

	/// <summary>
	/// Lights every cell of the pattern stored under each character's upper-case form, at the
	/// faster fade, holding 0.5 seconds per character.
	/// </summary>
	IEnumerator IPlayString(string text)
	{
		foreach (var c in text) 
		{
			
			for (int i = 0; i < rows*cols; ++i) 
			{
				if(patterns[c.ToString().ToUpper()][i])
					LightOn(i, true);
			}
			yield return new WaitForSeconds (0.5f);
		}
		yield return null;
	}

	void PlayPattern(bool[] p)
	{
		for (int i = 0; i < rows * cols; ++i) 
			if (p [i])
				LightOn (i, false);
	}

	void PlayPattern(int index)
	{
		StartCoroutine (IPlayPattern (index));
	}
    
    /// <summary>
    /// Recursive lighting calls start their own coroutines and do not block, so sweeps started in
    /// the same step run at the same time.
    /// </summary>
    IEnumerator IPlayPattern(int index)
    {
        switch(index)
        {
            // Serpentine walk: goes right along row 0, drops a row at the edge and reverses, and
            // stops when the bottom row's end has no cell below.
            case 0:
                {
                    int current = 0;
                    bool isRight = true;
                    while (true)
                    {
                        LightOn(current);
                        int next = FindNeighbor(isRight ? NEON_DIRECTION.RIGHT : NEON_DIRECTION.LEFT, current);
                        if (next < 0)
                        {
                            isRight = !isRight;
                            next = FindNeighbor(NEON_DIRECTION.DOWN, current);
                            if (next < 0)
                                break;
                            current = next;
                        }
                        else
                        {
                            current = next;
                        }
                        yield return new WaitForSeconds(0.05f);
                    }
                }
                break;

            case 1:
                {
                    int current = 0;
                    while (true)
                    {
                        LightOnRecursive(current, NEON_DIRECTION.RIGHT, 0.1f);
                        current = FindNeighbor(NEON_DIRECTION.DOWN, current);
                        if (current < 0)
                            break;
                        yield return new WaitForSeconds(0.2f);
                    }
                }
                yield return new WaitForSeconds(0.5f);
                break;

            case 2:
                int index1 = 0;
                // Starts the second sweep at the last cell of row 1 (13 when the width is 7). With
                // a 7x7 grid, index1 visits 0, 14, 28 and 42 going right, while index2 visits 13,
                // 27 and 41 going left; the loop ends once both double steps down return -1.
                int index2 = FindNeighbor(NEON_DIRECTION.DOWN, index1 + (rows-1));
                while (index1 >= 0 || index2 >= 0)
                {
                    LightOnRecursive(index1, NEON_DIRECTION.RIGHT, 0.15f);
                    LightOnRecursive(index2, NEON_DIRECTION.LEFT, 0.15f);
                    index1 = FindNeighbor(NEON_DIRECTION.DOWN, FindNeighbor(NEON_DIRECTION.DOWN, index1));
                    index2 = FindNeighbor(NEON_DIRECTION.DOWN, FindNeighbor(NEON_DIRECTION.DOWN, index2));
                }
                yield return new WaitForSeconds(1f);
                break;

            case 3:
                PlayPattern(patterns["HEART_FULL"]);
                yield return new WaitForSeconds(1f);
                break;
                
            case 4:
				yield return StartCoroutine(IPlayString("nacho"));
                break;

			case 5:	// heart
				PlayPattern(patterns["HEART"]);
				yield return new WaitForSeconds(1f);
				break;

			case 6:	// smile
				PlayPattern(patterns["SMILE"]);
				yield return new WaitForSeconds(1f);
				break;

			case 7:	// diamond
				PlayPattern(patterns["DIAMOND"]);
				yield return new WaitForSeconds(1f);
				break;

            case 8:
                // Ten bursts of 30 random cells each; a repeated cell just restarts its fade.
                for(int k=0; k<10; ++k)
                {
                    int maxRandomLight = 30;
                    for (int i = 0; i < maxRandomLight; ++i)
                    {
                        int rand = UnityEngine.Random.Range(0, 49);
                        LightOn(rand);
                    }
                    yield return new WaitForSeconds(0.2f);
                }
                yield return new WaitForSeconds(0.5f);
                break;

            case 9:
                {
                    int current = rows * cols - 1;
                    while (true)
                    {
                        LightOnRecursive(current, NEON_DIRECTION.LEFT, 0.1f);
                        current = FindNeighbor(NEON_DIRECTION.UP, current);
                        if (current < 0)
                            break;
                        yield return new WaitForSeconds(0.2f);
                    }
                }
                yield return new WaitForSeconds(0.5f);
                break;
				
			// Alternates between lighting even and odd indices four times; because the row width
			// of 7 is odd, each set forms a checkerboard.
			case 10:	// 체커보드
				for (int k = 0; k < 4; ++k) 
				{
					for (int i = 0; i < rows * cols; ++i) 
					{
						if(i % 2 == k % 2)
							LightOn(i);
					}
					yield return new WaitForSeconds (1f);
				}
				yield return new WaitForSeconds (1f);
				break;

			case 11:
				for (int k = 0; k < 3; ++k) 
				{
					for (int i = 0; i < rows; ++i)
					{
						// Indices 0 to rows-1 are the top row, so every column sweeps downward at
						// once.
						LightOnRecursive (i, NEON_DIRECTION.DOWN, 0.1f);
					}
					yield return new WaitForSeconds (1f);
				}
				break;

			case 12:	// 한 줄씩 click down
				for (int k = 0; k < 5; ++k) 
				{
					for (int i = 0; i < rows; ++i)
					{
						LightOnRecursive (i, NEON_DIRECTION.DOWN, 0.1f);
						yield return new WaitForSeconds (0.1f);
					}
					yield return new WaitForSeconds (0.5f);
				}
				break;

			case 13:
				// With 49 cells, this gives 24, which is row 3, column 3, the middle cell from
				// which eight rays run to the edges.
				int center = rows * cols / 2;
				for (int k = 0; k < 5; ++k) 
				{
					LightOnRecursive (center, NEON_DIRECTION.UP, 0.1f);
					LightOnRecursive (center, NEON_DIRECTION.RIGHT, 0.1f);
					LightOnRecursive (center, NEON_DIRECTION.DOWN, 0.1f);
					LightOnRecursive (center, NEON_DIRECTION.LEFT, 0.1f);
					LightOnRecursive (center, NEON_DIRECTION.UP_RIGHT, 0.1f);
					LightOnRecursive (center, NEON_DIRECTION.DOWN_RIGHT, 0.1f);
					LightOnRecursive (center, NEON_DIRECTION.DOWN_LEFT, 0.1f);
					LightOnRecursive (center, NEON_DIRECTION.UP_LEFT, 0.1f);
					yield return new WaitForSeconds (1f);
				}
				yield return new WaitForSeconds (0.5f);
				break;
        }

        // Waits after every pattern, then starts the next one, so the pattern coroutines chain for
        // the lifetime of this object.
        yield return new WaitForSeconds(1f);

		if (Application.isEditor && TestPatternIndex >= 0)
		{
			PlayPattern (TestPatternIndex);
		}
		else
		{
			PlayPattern(UnityEngine.Random.Range(0, patternCount));
		}
    }
    
    /// <summary>
    /// Treats x as the row and y as the column, using rows as the row width; (2, 3) gives 2*7+3 =
    /// 17.
    /// </summary>
    int GetOneDimension(int x, int y)
    {
        return x * rows + y;
    }
    
    void LightOnRecursive(int index, NEON_DIRECTION dir, float time)
    {
        if (index < 0)
            return;

        StartCoroutine(ILightOnRecursive(index, dir, time));
    }
    
    /// <summary>
    /// Lights one cell per interval, stepping in dir until FindNeighbor leaves the grid.
    /// </summary>
    IEnumerator ILightOnRecursive(int index, NEON_DIRECTION dir, float time)
    {
        int next = index;
        while (next >= 0)
        {
            LightOn(next);
            next = FindNeighbor(dir, next);
            yield return new WaitForSeconds(time);
        }

        yield return null;
    }

    void LightOn(int x, int y, bool speedUp = false)
    {
        LightOn(GetOneDimension(x, y), speedUp);
    }


    void LightOn(int index, bool speedUp = false)
    {
		StartCoroutine(ILightOn(index, speedUp));
    }

    /// <summary>
    /// Stops any running tweens on both glow children so that a cell lit again restarts its fade.
    /// It fades them to white, holds for 0.6 seconds (0.3 with speedUp), then fades back to black;
    /// speedUp halves every time and delay.
    /// </summary>
    IEnumerator ILightOn(int index, bool speedUp = false)
    {
		iTween.Stop(neons [index].transform.FindChild ("fxp02").gameObject);
		iTween.Stop(neons [index].transform.FindChild ("fxp").gameObject);

		iTween.ColorTo (neons [index].transform.FindChild ("fxp02").gameObject, iTween.Hash("time", speedUp ? 0.15f : 0.3f, "delay", speedUp ? 0.025f : 0.05f, "NamedColorValue", "_TintColor", "color", Color.white));
		iTween.ColorTo (neons [index].transform.FindChild ("fxp").gameObject, iTween.Hash("time", speedUp ? 0.3f : 0.6f, "NamedColorValue", "_TintColor", "color", Color.white));

		yield return new WaitForSeconds (speedUp ? 0.3f : 0.6f);

		iTween.ColorTo (neons [index].transform.FindChild ("fxp02").gameObject, iTween.Hash("time", speedUp ? 0.15f : 0.3f, "NamedColorValue", "_TintColor", "color", Color.black));
		iTween.ColorTo (neons [index].transform.FindChild ("fxp").gameObject, iTween.Hash("time", speedUp ? 0.3f : 0.6f, "delay", speedUp ? 0.025f : 0.05f, "NamedColorValue", "_TintColor", "color", Color.black));
    }

    /// <summary>
    /// Returns the adjacent cell index, or -1 when origin is out of range or the step would leave
    /// the grid. With a width of 7, RIGHT from 6 gives -1 because 6 % 7 == 6, and DOWN from 10
    /// gives 17.
    /// </summary>
    int FindNeighbor(NEON_DIRECTION direction, int origin)
    {
        if(origin < 0 || origin >= rows*cols)
            return -1;

        if (direction == NEON_DIRECTION.UP)
        {
            if(origin >= rows)
                return origin - rows;
        }
        else if (direction == NEON_DIRECTION.RIGHT)
        {
            if(origin % rows != rows-1)
                return origin + 1;
        }
        else if(direction == NEON_DIRECTION.DOWN)
        {
            if(origin < rows*(cols-1))
                return origin + rows;
        }
        else if(direction == NEON_DIRECTION.LEFT)
        {
            if(origin % rows != 0)
                return origin - 1;
        }
        else if(direction == NEON_DIRECTION.UP_RIGHT)
        {
            // An inner result of -1 is rejected by the range check in the outer call, so a
            // diagonal off any edge yields -1.
            return FindNeighbor(NEON_DIRECTION.RIGHT, FindNeighbor(NEON_DIRECTION.UP, origin));
        }
        else if(direction == NEON_DIRECTION.UP_LEFT)
        {
            return FindNeighbor(NEON_DIRECTION.LEFT, FindNeighbor(NEON_DIRECTION.UP, origin));
        }
        else if(direction == NEON_DIRECTION.DOWN_RIGHT)
        {
            return FindNeighbor(NEON_DIRECTION.RIGHT, FindNeighbor(NEON_DIRECTION.DOWN, origin));
        }
        else if(direction == NEON_DIRECTION.DOWN_LEFT)
        {
            return FindNeighbor(NEON_DIRECTION.LEFT, FindNeighbor(NEON_DIRECTION.DOWN, origin));
        }

        return -1;
    }

	/// <summary>
	/// Sets the inner glow colour directly, without tweens: first black, then white for each true
	/// entry.
	/// </summary>
	public void Preview(bool[] dots)
	{
		for (int i = 0; i < dots.Length; ++i) 
		{
			neons [i].transform.FindChild ("fxp02").gameObject.renderer.material.SetColor ("_TintColor", Color.black);
			if(dots[i])
				neons [i].transform.FindChild ("fxp02").gameObject.renderer.material.SetColor ("_TintColor", Color.white);
		}
	}

	/// <summary>
	/// Each Pattern element gives an upper-case name key and a value string, and entries whose
	/// value is too short are skipped.
	/// </summary>
	void ParsePatternXml()
	{
		patterns = new Dictionary<string, bool[]> ();

		XmlDocument xml = new XmlDocument ();
		xml.LoadXml ((ResourceManager.Instance.Load ("neon_pattern")as TextAsset).text);
		XmlNodeList nodes = xml.GetElementsByTagName ("Pattern");
		foreach (XmlElement node in nodes) 
		{
			string name = node.GetAttribute("name");
			string value = node.GetAttribute("value");
			bool[] pattern = ParsePatternValue(value);
			if(pattern != null)
			{
				// Dictionary.Add throws if two patterns share a name after upper-casing.
				patterns.Add (name.ToUpper(), pattern);
			}
		}
	}

	/// <summary>
	/// Reads the first rows*cols characters in row order; '0' means off and any other character
	/// means on, and extra characters are ignored.
	/// </summary>
	bool[] ParsePatternValue(string value)
	{
		List<bool> list = new List<bool> ();
		if (value.Length < rows * cols) 
		{
			return null;
		}

		for (int i = 0; i < rows*cols; ++i) 
		{
			if(value[i] == '0')
				list.Add (false);
			else
				list.Add (true);
		}

		return list.ToArray ();
	}
}
