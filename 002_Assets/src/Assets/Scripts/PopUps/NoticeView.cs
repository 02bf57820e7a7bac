using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The toast over the other views: it shows the notices' texts one at a time, each for its notice's duration.
    /// </summary>
    public class NoticeView : View
    {
        [SerializeField] private Text _text;

        private readonly Queue<KeyValuePair<string, Notice>> _notices = new Queue<KeyValuePair<string, Notice>>();

        public void EnqueueNotice(string text, Notice notice)
        {
            _notices.Enqueue(new KeyValuePair<string, Notice>(text, notice));
            if (!isOpen)
            {
                Open();
                StartCoroutine(ShowNotices());
            }
        }

        private IEnumerator ShowNotices()
        {
            while (_notices.Count > 0)
            {
                KeyValuePair<string, Notice> notice = _notices.Dequeue();
                _text.text = notice.Key;
                yield return new WaitForSecondsRealtime(notice.Value.duration);
            }

            Close();
        }
    }
}
