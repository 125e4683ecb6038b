/*
 * Builds character models from SkinPrefabs and Colors and keeps the title-screen preview in step.
 * On start it instantiates the skin selected in HyperCasual.User.SkinManager, tints it with the
 * colour saved in its own store, hands it to PlayerStateController, and swaps the preview with a
 * shrink-and-grow animation. Only the colour is stored here; skin selection is delegated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HyperCasual.Storages;
using DG.Tweening;

public class SkinManager : HyperCasual.SingletonMonoBehaviour<SkinManager>
{
    [SerializeField] PlayerStateController PlayerState;
    [SerializeField] Transform TitleSkinViewer;
	[SerializeField] Model[] SkinPrefabs;
	public Color[] Colors;

	/// <summary>
	/// Lazy, so the store is fetched on first access rather than when the component is constructed.
	/// </summary>
	System.Lazy<KeyValueStore> kvs =
		new System.Lazy<KeyValueStore>(() => KeyValueStore.Get("SkinManagerSetting"));


    void Start()
    {
        var model = GetSelectedSkin();
        // The model's own colour is the fallback when no colour has been saved.
        ChangeSkin(model, GetSelectedColor(model.GetColor()));
    }


    public Model GetRandomSkin()
	{
		// Integer Random.Range excludes the maximum, so both indices stay in bounds; both arrays
		// must be non-empty.
		return GetSkin(Random.Range(0, SkinPrefabs.Length), Random.Range(0, Colors.Length));
	}


	public Model GetSkin(int skinIndex, int colorIndex)
	{
		var model = Instantiate(SkinPrefabs[skinIndex]);
		model.SetColor(Colors[colorIndex]);
		return model;
	}


    public Model GetSelectedSkin()
    {
        SkinData skin =
            HyperCasual.User.SkinManager.Instance.GetSelectedSkin("Character").Obj as SkinData;
        // Falls back to the first skin of the Character group when nothing usable is selected, so
        // that skin must have a prefab.
        if(skin == null || skin.SkinPrefab == null)
        {
            skin = HyperCasual.User.SkinManager.Instance.GetSkinGroup("Character").Skins[0].Obj as SkinData;
        }

        return Instantiate(skin.SkinPrefab);
    }


    public Color GetColorByIndex(int idx)
    {
        // Wraps around: with 5 colours, idx 7 gives index 2. idx must be non-negative.
        return Colors[idx % Colors.Length];
    }


    public Color GetSelectedColor(Color defColor)
    {
        if (!(kvs.Value.HasKey("selectedColor")))
        {
            return defColor;
        }

        return kvs.Value.Get<Color>("selectedColor");
    }


    public void SelectSkin(HyperCasual.User.Skin skin, Color color)
    {
        HyperCasual.User.SkinManager.Instance.SelectSkin(skin);
        // A single colour key is shared by all skins.
        kvs.Value.Set("selectedColor", color);
        kvs.Value.Save();
    }


    public void ChangeSkin(Model model, Color color)
    {
        model.SetColor(color);
        PlayerState.ChangeSkin(model);

        // PlayerState keeps this model, while the preview gets its own copy inside the coroutine.
        StartCoroutine(SkinChangeAnimation(model));
    }


    IEnumerator SkinChangeAnimation(Model model)
    {
        // If a preview exists, the viewer shrinks to zero over 0.3 s and the old model is
        // destroyed. Otherwise it waits the same 0.3 s so the timing matches.
        if (TitleSkinViewer.childCount != 0)
        {
            TitleSkinViewer.transform.DOScaleY(0f, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleX(0f, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleZ(0f, 0.3f).SetEase(Ease.InCubic);
            yield return new WaitForSeconds(0.3f);
            Destroy(TitleSkinViewer.GetChild(0).gameObject);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
        }

        // The copy keeps its local transform under the viewer.
        Model titleModel = Instantiate(model, TitleSkinViewer, false);

        // Grows back to full size, with an elastic Y over 1.3 s and X and Z over 0.7 s.
        TitleSkinViewer.transform.DOScaleY(1f, 1.3f).SetEase(Ease.OutElastic);
        TitleSkinViewer.transform.DOScaleX(1f, 0.7f).SetEase(Ease.OutQuint);
        TitleSkinViewer.transform.DOScaleZ(1f, 0.7f).SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.4f);
    }
}
