/*
 * Keeps a painted sprite texture as a PNG in the persistent data folder. Saving encodes the
 * sprite's texture and sets a saved flag. On wake, if the flag is set, the file is loaded into the
 * assigned texture. Clearing turns every pixel that is not fully transparent into transparent
 * white.
 */
using System.IO;
using UnityEngine;

public class ClearTexture : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer _rend;

	private string _paintingName = "Painting.png";

	[SerializeField]
	private Texture2D _tex;

	private void Awake()
	{
		if (FileBasedPrefs.GetBool("painting"))
		{
			byte[] data = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, _paintingName));
			ImageConversion.LoadImage(_tex, data);
		}
	}

	public void EmptyTexture()
	{
		Debug.Log("clearing text");
		for (int i = 0; i < _rend.sprite.texture.width; i++)
		{
			for (int j = 0; j < _rend.sprite.texture.height; j++)
			{
				if (_rend.sprite.texture.GetPixel(i, j).a > 0f)
				{
					_rend.sprite.texture.SetPixel(i, j, new Color(1f, 1f, 1f, 0f));
				}
			}
		}
		_rend.sprite.texture.Apply();
	}

	public void SaveTexture()
	{
		byte[] bytes = ImageConversion.EncodeToPNG(_rend.sprite.texture);
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, _paintingName), bytes);
		FileBasedPrefs.SetBool("painting", true);
	}
}
