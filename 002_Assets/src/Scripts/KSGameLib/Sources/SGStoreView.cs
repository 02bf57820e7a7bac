/*
 * Store screen that opens when the main process switches to the mode with id 2 and closes on any
 * other mode. For each configured container it creates item views for the skins in its pool that
 * match its rarity, with the default skin moved first. Selecting a skin shows its localized name,
 * ammo capacity and fire rate. On open the canvas stays hidden for 0.3 s of real time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public sealed class SGStoreView : StoreView {

	[System.Serializable]
	public struct SkinContainer
	{
		public string poolName;
		public SkinRarity rarity;
		public Transform parent;
	}
	[SerializeField]
	SkinContainer[] _containers;

	[SerializeField]
	Text _weaponName;
	[SerializeField]
	Text _ammoCount;
	[SerializeField]
	Text _powerAmount;

	Canvas _canvas;

	protected override void OnInitialize ()
	{
		base.OnInitialize ();
		MainProcess.onModeChanged += OnModeChanged;
		_canvas = GetComponent<Canvas>();
	}

	void OnModeChanged (Mode newMode, Mode previousMode)
	{
		if (newMode.id == 2) {
			Open();
		} else {
			Close();
		}
	}

	protected override void OnPopulateWithItems()
	{
		foreach (SkinContainer cont in _containers) {
			SkinItemView defaultItemView = null;
			var datas = SkinManager.instance.GetSkins(cont.poolName);
			foreach (var sdata in datas) {
				// Skins that do not implement IRarityClassifiable pass the filter and so appear in
				// every container sharing their pool.
				if (sdata is IRarityClassifiable && ((IRarityClassifiable) sdata).GetRarity() != cont.rarity) {
					continue;
				}
				var itemView = Instantiate(_skinItemPrefab);
				itemView.transform.SetParent(cont.parent, false);
				if (SkinManager.instance.IsDefault(sdata)) {
					defaultItemView = itemView;
				}
				itemView.Init(sdata);
			}
			if (defaultItemView != null) defaultItemView.transform.SetAsFirstSibling();
		}
	}

	protected override void OnSkinSelected (SkinItemView item)
	{
		base.OnSkinSelected (item);
		
		// Moves the selection marker into the selected item's container, first in its layout
		// order.
		_itemSelection.SetParent(item.transform.parent);
		_itemSelection.SetAsFirstSibling();
		
		var sgskin = item.data as SGSkinData;
		_weaponName.text = LocalizationManager.instance.GetLocalizedString(sgskin.displayNameKey);
		_ammoCount.text = string.Format("Ammo: {0}", sgskin.gunData.capacity);
		_powerAmount.text = string.Format("Power: {0}", sgskin.fireRate);
	}

	protected override void OnOpen ()
	{
		base.OnOpen ();
		_canvas.enabled = false;
		StartCoroutine(DelayedOpen());
	}

	/// <summary>
	/// Uses real time, so the canvas still appears when Time.timeScale is zero.
	/// </summary>
	IEnumerator DelayedOpen()
    {
        yield return new WaitForSecondsRealtime(0.3f);
        _canvas.enabled = true;
    }

}
