/*
 * Builds palettes of well-separated colors by stepping the hue around the color wheel by the
 * golden-ratio conjugate from a random start. Each hue is turned into RGB by the static converter,
 * which takes hue in the 0–1 range. The private converter does the same conversion with hue given
 * in degrees. LobbyMasterScript calls getColors once to fill its player palette.
 */
using UnityEngine;

public class ColorCreatorScript : MonoBehaviour {

	
	public ColorCreatorScript(){

	}

	/// <summary>
	/// Example: a start hue of 0.2 gives 0.2, then (0.2+0.618)%1 = 0.818, then 0.436, so
	/// neighbouring entries land far apart on the wheel. An amount of 0 returns an empty array.
	/// </summary>
	public static Color[] getColors(int amount){
		float startHue = Random.Range(0.0F, 0.99F);
		Color[] tempColors = new Color[amount];
		for(var j=0; j < amount; j++) 
		{		
			// Uses the golden ratio
			tempColors[j] = HSVToRGB((startHue + 0.618034F * j) % 1F, 0.75F, 0.95F); 
			// A black result reseeds the start hue for the entries that follow.
			if(tempColors[j] == Color.black){
				startHue = Random.Range(0.1F, 1F);
			}
		}

		return tempColors;
	}

	public static Color HSVToRGB(float H, float S, float V)
	{
		if (S == 0f)
		{
			return new Color(V,V,V);
		}
		else if (V == 0f)
		{
			return Color.black;
		}
		else
		{
			Color col = Color.black;
			// Hval splits the hue into six 60-degree sectors, with sel the sector and mod the
			// position inside it. The switch tests sel+1, so H=0.5, S=0.75, V=0.95 gives sel 3,
			// case 4, v1=0.2375 and v2=0.95, which is cyan (0.2375, 0.95, 0.95).
			float Hval = H * 6f;
			int sel = Mathf.FloorToInt(Hval);
			float mod = Hval - sel;
			float v1 = V * (1f - S);
			float v2 = V * (1f - S * mod);
			float v3 = V * (1f - S * (1f - mod));
			switch (sel + 1)
			{
				case 0:
					col.r = V;
					col.g = v1;
					col.b = v2;
					break;
				case 1:
					col.r = V;
					col.g = v3;
					col.b = v1;
					break;
				case 2:
					col.r = v2;
					col.g = V;
					col.b = v1;
					break;
				case 3:
					col.r = v1;
					col.g = V;
					col.b = v3;
					break;
				case 4:	
					col.r = v1;
					col.g = v2;
					col.b = V;
					break;
				case 5:
					col.r = v3;
					col.g = v1;
					col.b = V;
					break;
				case 6:
					col.r = V;
					col.g = v1;
					col.b = v2;
					break;
				case 7:
					col.r = V;
					col.g = v3;
					col.b = v1;
					break;
			}
			col.r = Mathf.Clamp(col.r, 0f, 1f);
			col.g = Mathf.Clamp(col.g, 0f, 1f);
			col.b = Mathf.Clamp(col.b, 0f, 1f);
			return col;
		}
	}

	/// <summary>
	/// Hue runs 0–360 here, and 360 or more wraps to 0. Sector 5 and any other value fall to the
	/// default case.
	/// </summary>
	private Color HSVtoRGB( float h, float s, float v ) {
		int i;
		Color temp = Color.black;
		
		if ( s == 0 ){
			temp.r = v;
			temp.g = v;
			temp.b = v;
			return temp;
		}
		
		if ( h >= 360 ) {
			h = 0;
		}
		
		h /= 60;
		i = Mathf.FloorToInt( h );
		float f = h - i;
		float p = v * (1 - s);
		float q = v * (1 - s*f);
		float t = v * (1 - s*(1-f));
		
		switch (i) {
			case 0:
				temp.r = v;
				temp.g = t;
				temp.b = p;
				break;
			case 1:
				temp.r = q;
				temp.g = v;
				temp.b = p;
				break;
			case 2:
				temp.r = p;
				temp.g = v;
				temp.b = t;
				break;
			case 3:
				temp.r = p;
				temp.g = q;
				temp.b = v;
				break;
			case 4:
				temp.r = t;
				temp.g = p;
				temp.b = v;
				break;
			default:
				temp.r = v;
				temp.g = p;
				temp.b = q;
				break;
		}
		
		return temp;
	}
}
