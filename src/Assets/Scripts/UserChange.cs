/*
 * Lets the player pick a saved user name or create a new one, then stores the choice and loads the
 * "Map" scene. Names persist in PlayerPrefs as one string in which every name is followed by the
 * split symbol. Start reads that string and splits it into usernamesList. OnGUI draws either the
 * picker or the creation form, depending on createnew, and both paths end in EndSelecting.
 */
using UnityEngine;

public class UserChange : MonoBehaviour 
{
	private string usernames; 
	private string currentUsername;	
	private string[] usernamesList;
	private int index = 0;
	private bool createnew = false;
	public char usenamesSplitSymbol = '%';
	private string inputStr = string.Empty;
	
	void Start()
	{
		usernames = PlayerPrefs.GetString("usernames", string.Empty);
		ParseUsernames();
		Debug.Log(usernames);
	}
	
	void OnGUI ()
	{
		int buttonHeight = Screen.height / 15;
		int buttonWidth = Screen.width / 10;
		
		Rect rect = new Rect(Screen.width / 2 - Screen.width / 3, Screen.height / 2 - Screen.height / 3, Screen.width / 3 * 2, Screen.height / 3 * 2);
		
		if (!createnew)
		{
			// One button per name is stacked in a single column. The grid is shifted up by count /
			// 2 rows (integer division) so it stays centred, and the Quit, New user and Start game
			// buttons sit just below it.
			index = GUI.SelectionGrid(new Rect(Screen.width / 2 - buttonWidth / 2, Screen.height / 2 - 0.5f * buttonHeight - buttonHeight * (usernamesList.Length / 2), buttonWidth, buttonHeight * usernamesList.Length), index, usernamesList, 1); 
			
			if (GUI.Button(new Rect(Screen.width / 2 - 2.5f * buttonWidth, Screen.height / 2 + buttonHeight * (usernamesList.Length / 2) + 0.5f * buttonHeight, buttonWidth, buttonHeight), "Quit")) 
			{
				Application.Quit();
			}
			
			// Start game is offered only when a name exists, because index points into
			// usernamesList.
			if (usernamesList.Length > 0)
			{
				if (GUI.Button(new Rect(Screen.width / 2 + 1.5f * buttonWidth, Screen.height / 2 + buttonHeight * (usernamesList.Length / 2) + 0.5f * buttonHeight, buttonWidth, buttonHeight), "Start game"))
				{
					EndSelecting(usernamesList[index]);
				}
			}
			
			if (GUI.Button(new Rect(Screen.width / 2 - buttonWidth / 2, Screen.height / 2 + buttonHeight * (usernamesList.Length / 2) + 0.5f * buttonHeight, buttonWidth, buttonHeight), "New user")) 
			{
				createnew = true;
			}
		}
		else
		{
			GUI.Box(rect, "createNewUser");
			inputStr = GUI.TextField(new Rect(rect.xMin + rect.width / 10, rect.center.y, rect.width - rect.width / 5, buttonHeight), inputStr, 20);
			
			if (GUI.Button(new Rect(rect.xMax - buttonWidth - rect.width / 10, rect.yMax - buttonHeight - rect.height / 10, buttonWidth, buttonHeight), "Back")) 
			{
				createnew = false;
			}
			// The code from ValidNewUsername picks what is drawn: 0 offers Start game, and 1 to 3
			// show why the name is refused.
			switch (ValidNewUsername(inputStr))
			{
				case 0:
					if (GUI.Button(new Rect(rect.xMax - rect.width + buttonWidth + rect.width / 10, rect.yMax - buttonHeight - rect.height / 10, buttonWidth, buttonHeight), "Start game")) 
					{
						EndSelecting(inputStr);
					}
					break;
				case 1:
					GUI.Label(new Rect(rect.xMin + rect.width / 10, rect.center.y + buttonHeight, rect.width - rect.width / 5, buttonHeight), "unexpected symbol");
					break;
				case 2:
					GUI.Label(new Rect(rect.xMin + rect.width / 10, rect.center.y + buttonHeight, rect.width - rect.width / 5, buttonHeight), "already exists");
					break;
				case 3:
					GUI.Label(new Rect(rect.xMin + rect.width / 10, rect.center.y + buttonHeight, rect.width - rect.width / 5, buttonHeight), "can't be empty");
					break;
			}
			
		}
	}
	
	private void EndSelecting(string name)
	{
		// A known name only becomes the current "username". A new name is also appended to the
		// stored list with its trailing separator; for example, "ann%" plus "bob" gives
		// "ann%bob%".
		bool isExist = false;
		foreach(string tempName in usernamesList)
		{
			if (name == tempName)
			{
				isExist = true;
				break;
			}
		}

		if (isExist)
		{	
			PlayerPrefs.SetString("username", name);
			PlayerPrefs.Save();
		}
		else
		{	
			usernames += name + usenamesSplitSymbol;
			PlayerPrefs.SetString("usernames", usernames);
			PlayerPrefs.SetString("username", name);
			PlayerPrefs.Save();
		}
		
		Application.LoadLevel("Map");
	}

	private int ValidNewUsername(string name)
	{
		// Checks run in order, so a name holding the separator reports 1 even if it also
		// duplicates an entry.
		foreach (char ch in name)
			if (ch == usenamesSplitSymbol)
				return 1;
		foreach(string tempName in usernamesList)
		{
			if (name == tempName)
				return 2;
		}
		if (name == string.Empty)
			return 3;
		return 0;
	}
	
	private void ParseUsernames()
	{
		// The separator count gives the number of slots; for example, "ann%bob%" yields 2.
		// Characters are then appended to the current slot, and each separator moves i on to the
		// next one.
		int count = 0;
		foreach (char ch in usernames)
		{
			if (ch == usenamesSplitSymbol)
				count++;
		}
		usernamesList = new string[count];
		int i = 0;
		for (int k=0; k<usernames.Length; k++)
		{
			if (usernames[k] == usenamesSplitSymbol)
			{
				i++;
				continue;
			}
			usernamesList[i] += usernames[k];
		}
	}
}
