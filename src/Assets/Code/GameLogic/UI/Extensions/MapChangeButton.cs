/*
 * Lets one button cycle the server's map through SceneNames. It shows the current name on its text
 * mesh and writes it into the ServerSettings Map string. Start aligns the button with the saved
 * setting, and each click moves to the next name and writes again, so the setting always holds a
 * name from the list.
 */
using Assets.Code.GameLogic.UI.Server;

namespace Assets.Code.GameLogic.UI.Extensions
{
    using Libaries.Generic;
    using UnityEngine;

    public class MapChangeButton : MonoBehaviour 
    {
        public string[] SceneNames = new[] { "Alpha map" };
        /// <summary>
        /// Index into SceneNames of the shown map, kept within 0 to Length - 1.
        /// </summary>
        int ptr;
        // Use this for initialization
        void Start()
        {
            GetComponent<tk2dUIItem>().OnClick += Click;

            // IndexOf returns -1 when the saved map is not in the list, and the check below turns
            // that into the first entry. SceneNames must hold at least one name, since index 0 is
            // read.
            ptr = System.Array.IndexOf(SceneNames, JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance[ServerSettings.S.Map]);

            if (ptr >= this.SceneNames.Length || ptr < 0)
            {
                ptr = 0;
            }

            this.GetComponent<tk2dTextMesh>().text = this.SceneNames[ptr];
            // Writing back replaces a saved map that is not in the list with the one shown.
            JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance[ServerSettings.S.Map] = this.SceneNames[ptr];
        }

        private void Click()
        {
            ptr++;

            // Wraps to the start: with three names, ptr 2 becomes 3 and then 0.
            if (ptr >= this.SceneNames.Length)
            {
                ptr = 0;
            }

            this.GetComponent<tk2dTextMesh>().text = this.SceneNames[ptr];
            JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance[ServerSettings.S.Map] = this.SceneNames[ptr];
        }
    }
}
