/*
 * Scrolls the character store to a hero type's entry, finding a scroll controller when none is
 * passed, then turns the menu's shop mode on.
 */
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.UI.Extensions;




internal class CustomAutoScroller
{
    internal void CustomScrollPosition(HeroType type, ScrollPositionController scroll, StoreCharacters store, CustomMenu.CustomMenuManager customMenuManager)
    {
        if ((scroll == null))
        {
            scroll = UnityEngine.Object.FindObjectOfType<ScrollPositionController>();
        }
        // With no match Find gives null, so the index is -1 unless the list holds a null.
        int i = store.maker.all.IndexOf(store.maker.all.Find(a => a.GetData().characterType == type));

        scroll.SetScrollPosition(i);

        customMenuManager.TurnForShopOn();
    }
}
