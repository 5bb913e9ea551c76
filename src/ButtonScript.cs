/*
 * Highlights this menu button when the shared selector on the "Menu Controller" object equals its
 * ID. On release of Return or the left mouse button, it records a claim for the object the input
 * controller has selected, then hides the object menu. Update copies the selector each frame,
 * swaps between the normal and hover textures, and calls Selected while highlighted. Hovering the
 * mouse moves the selector onto this button. IDs 1 to 4 map the selected object to the swap,
 * delete, move or color value of FM_SaveResults.claims, and ID 5 only closes the menu.
 */
using UnityEngine;

public class ButtonScript : MonoBehaviour {
	
	public GUITexture buttonNormal;
	public GUITexture buttonHover;
	
	public int ID;
	
	GameObject menuController;
	int selector;
	FM_SaveResults results;
	
	bool selected = false;

	FM_InputController contr;

	Texture normalTexture;

	GameObject selectedobject;

	// Use this for initialization
	void Start () {

		menuController = GameObject.Find("Menu Controller");
		results = GameObject.FindObjectOfType<FM_SaveResults>();
		contr = GameObject.FindObjectOfType<FM_InputController>();
		//Get normalbutton
		
		buttonNormal = this.gameObject.GetComponent<GUITexture>();
		// The normal texture is kept here so Update and Selected can tell which texture is showing
		// by comparing references. The line above replaces any inspector value of buttonNormal
		// with this object's own GUITexture.
		normalTexture = buttonNormal.texture;
  
}
	
	// Update is called once per frame
	void Update () {
		
		//Get current position of selector
		if(selector != menuController.GetComponent<MenuController>().selector)
		{
			selector = menuController.GetComponent<MenuController>().selector;
		}
		
		//Check which button is selected
		if(selector == ID )
		{
			selected = true;
		}
		else
		{
			selected = false;
		}
		
		if(selected)
		{
			// Selected runs every frame while highlighted, so its key check fires on the frame the
			// key or mouse button is released.
			Selected();
		}
		else
		{
			//Change the texture back to the normal one when selector has moved away
			if( this.gameObject.GetComponent<GUITexture>().texture == buttonHover.texture )
			{
				this.gameObject.GetComponent<GUITexture>().texture = normalTexture;
			}
		}        
	}
	
	/// <summary>
	/// Mouse hover and keyboard share one selection: writing this ID into the selector makes this
	/// button highlighted on the next Update, and every button with another ID reverts to normal.
	/// </summary>
	void OnMouseOver()
	{
		if(menuController.GetComponent<MenuController>().selector != ID)
		{
			menuController.GetComponent<MenuController>().selector = ID;
		}
	}
	
	void Selected()
	{
		GameObject uIManager = GameObject.FindGameObjectWithTag("ObjMenu");
		GameObject selectedObj = contr.selected;
		//Change the texture when button is selected
		if(this.gameObject.GetComponent<GUITexture>().texture == normalTexture)
		{
			this.gameObject.GetComponent<GUITexture>().texture = buttonHover.texture;
		}
		
		//Press Return or left mouse button
		if(Input.GetKeyUp(KeyCode.Return) || Input.GetMouseButtonUp(0))
		{
			switch(ID)
			{
			case 1: 
				
				// Each object keeps at most one claim, because an existing entry is removed and
				// replaced, so the last button pressed wins. For example, pressing button 3 and
				// then button 2 on the same object leaves it mapped to results.delete.
				if (!results.claims.ContainsKey(contr.selected))
				{
					results.claims.Add (contr.selected, results.swap);
				}
				else 
				{
					results.claims.Remove(selectedObj);
					results.claims.Add (contr.selected, results.swap);
				}
				
				Debug.Log(  "Button " + ID + " is in action" );
				uIManager.active = false;	
				
				break;
			case 2:
				if (!results.claims.ContainsKey(contr.selected))
				{
					results.claims.Add (contr.selected, results.delete);
				}
				else 
				{
					results.claims.Remove(selectedObj);
					results.claims.Add (contr.selected, results.delete);
				}
				Debug.Log( "Button " + ID + " is in action" );
				uIManager.active = false;	
				break;
				
			case 3: 
				if (!results.claims.ContainsKey(contr.selected))
				{
					results.claims.Add (contr.selected, results.move);
				}
				else 
				{
					results.claims.Remove(selectedObj);
					results.claims.Add (contr.selected, results.move);
				}
				Debug.Log( "Button " + ID + " is in action" );
				uIManager.active = false;						
				break;
			case 4:
				if (!results.claims.ContainsKey(contr.selected))
				{
					results.claims.Add (contr.selected, results.color);
				}
				else 
				{
					results.claims.Remove(selectedObj);
					results.claims.Add (contr.selected, results.color);
				}
				Debug.Log( "Button " + ID + " is in action" );
				uIManager.active = false;	
				break;
			// Button 5 records nothing and only hides the menu.
			case 5: 
				uIManager.active = false;
				Debug.Log( "Button " + ID + " is in action" );
				break;
			}
		}
	}
}
