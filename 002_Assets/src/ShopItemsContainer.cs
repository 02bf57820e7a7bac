/*
 * Serialized group of shop item views with their IAP type, a special flag and the transform that
 * holds them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit.InApp;

public class ShopItemsContainer : MonoBehaviour
{
    [SerializeField] public IapType iapType;
    [SerializeField] public bool isSpecial;
    [SerializeField] public List<SGShopItemView> items;
    [SerializeField] public Transform containerItems;
}
