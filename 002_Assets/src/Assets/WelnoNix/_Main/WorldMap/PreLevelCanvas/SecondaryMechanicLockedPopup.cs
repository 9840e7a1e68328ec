/*
 * A popup type that adds nothing to UIBasePopupMenu.
 */
using UnityEngine;

public class SecondaryMechanicLockedPopup : UIBasePopupMenu {

    public SecondaryMechanicLockedPopup() {
    }
}
