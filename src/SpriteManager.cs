/*
 * Loads every texture in the "Cards" resources folder at Start, makes a same-named sprite from
 * each, and finds either by name. Both lists are created in Start, so lookups called earlier run
 * on null lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : MonoBehaviour 
{
	List<Texture> textures;
	List<Sprite> sprites;

    public SpriteManager()
    {

    }


    // Use this for initialization
    void Start () 
	{
		textures = new List<Texture>();
		sprites = new List<Sprite>();
		LoadSpritesFromResources();
	}

	
	public Texture GetTexture( string name )
	{
		Texture tex = null;
		foreach( Texture texture in textures )
		{
			if( texture.name == name )
			{
				tex = texture;
				break;
			}
		}
		return tex;
	}

	/// <summary>
	/// Returns the first sprite whose name matches, or null if none matches; GetTexture works the
	/// same way.
	/// </summary>
	public Sprite GetSprite( string name )
	{
		Sprite result = null;
		foreach( Sprite sprite in sprites )
		{
			if( sprite.name == name )
			{
				result = sprite;
				break;
			}
		}
		return result;
	}

	void LoadSpritesFromResources()
	{
		textures.AddRange(Resources.LoadAll<Texture>("Cards"));

		foreach( Texture texture in textures )
		{
			Sprite sprite = SpriteFromTexture(texture);
			if(sprite != null )
			{
				sprites.Add(sprite);
			}
		}
	}

	Sprite SpriteFromTexture(Texture tex)
	{
		Sprite sprite = null;
		// A 256x512 texture gives Rect(0,0,256,512) with a centered pivot.
		sprite = Sprite.Create(tex as Texture2D,new Rect(0,0,tex.width,tex.height), new Vector2(0.5f,0.5f));
		sprite.name = tex.name;
		return sprite;

	}
}
