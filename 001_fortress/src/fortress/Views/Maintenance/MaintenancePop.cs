/*
 * Maintenance notice popup filled from a HashObject. It builds the message from a contents text or
 * a localized template with the end time, keeps the more-info link and places the restart button.
 * Restart goes through GameMainCS when an instance exists; otherwise it reloads the first scene.
 */
namespace fortress.Views.Maintenance
{
    using System;
    using fortress.Views.Common;
    using UnityEngine;

    public class MaintenancePop : NGUIMenuPane
    {
        [SerializeField]
        private UIButton restart;

        [SerializeField]
        private UIButton moreinfo;

        [SerializeField]
        private UILabel content;

        /// <summary>
        /// Caches the restart button's original position on first read, so a centered button can be
        /// put back when a later notice has a link.
        /// </summary>
        private Vector3? _restartPosition;

        private string url;

        protected override void OnInitWithData(object param)
        {
            // param must be a HashObject, because the indexer lookups below run without a null
            // check.
            HashObject hash = param as HashObject;

            long endTime = 0;

            String timeString = string.Empty, tmpString = string.Empty;
            if (hash["endTime"] != null)
            {
                endTime = Global.INT64(hash["endTime"]);
                // The parsed string gives the Unix epoch start, and endTime is added as seconds;
                // for example, endTime 90 lands one minute thirty seconds after it. The text is
                // then labeled UTC.
                DateTime dt = DateTime.Parse(DateTime.Now.ToString("1970-01-01 00:00:00")).AddSeconds(endTime);
                timeString = " [264E2C]" + dt.ToString("yyyy-MM-dd HH:mm:ss") + " UTC[-]";
            }

            if (hash["moreInfo"] != null)
            {
                this.url = hash["moreInfo"].Value as string;
            }

            if (hash["contents"] != null)
            {
                tmpString = hash["contents"].Value as string;
            }

            // The template is used only when contents is empty and an end time exists; otherwise
            // the contents are shown, even when both are empty.
            if (string.IsNullOrEmpty(tmpString) && !string.IsNullOrEmpty(timeString))
            {
                // The text is wrapped in NGUI color markup, where [-] restores the previous color.
                tmpString = "[000000]" + string.Format(NGUIMediator.GetLocalizedString("Maintenance.Text"), timeString) + "[-]";
            }
            else
            {
                tmpString = "[000000]" + tmpString + "[-]";
            }

            this.content.text = tmpString;

            // Read before any move, so the cache holds the button's original position.
            Vector3 newPosition = this.RestartPosition;
            if (string.IsNullOrEmpty(this.url))
            {
                NGUITools.SetActive(this.moreinfo.gameObject, false);
                // Without a link, the more-info button is hidden and restart is centered on x;
                // with a link, restart goes back to its cached position.
                newPosition.x = 0.0f;
            }

            this.restart.transform.localPosition = newPosition;
        }

        protected Vector3 RestartPosition
        {
            get
            {
                return this._restartPosition ?? (this._restartPosition = this.restart.transform.localPosition).Value;
            }
        }

        public void ClickRestart()
        {
            GameMainCS gameMain = GameMainCS.GameMainInstance;
            if (gameMain != null)
            {
                gameMain.CallJsRestartGame();
            }
            else
            {
                Application.LoadLevel(0);
            }
        }

        public void ClickMoreInfo()
        {
            Application.OpenURL(url);
        }

        public override bool OnBackButton()
        {
            return true;
        }
    }
}
