/*
 * Menu pane that hands its init data to the shoot game menu as parameters and applies them. The
 * data must be a Hashtable, since a null result would make InitByParam throw.
 */
using UnityEngine;
using System.Collections;

using fortress.Views.Common;
using fortress.Views.Jewel;

using fortress.Models;
using fortress.Controllers;

namespace fortress.ShootGame
{
    public class ShootGameMenuPane : NGUIMenuPane
    {
        [SerializeField]
        private ShootGameMenu shootGameMenu;

        protected override void OnInitWithData(object obj)
        {
            base.OnInitWithData(obj);

            if (shootGameMenu != null)
            {
                shootGameMenu.SetParam(obj as System.Collections.Hashtable);
                shootGameMenu.InitByParam();
            }
        }
    }
}
