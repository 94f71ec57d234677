/*
 * Copies or downloads update files off the main thread. AddEvent queues one job per UpdateDownload
 * event on a BlockingCollection that a single background thread, started in Awake, runs in order.
 * Each job puts a callback on a ConcurrentQueue that Update drains on the main thread, so func and
 * the error log run there. OnDestroy ends adding, so the worker's loop stops once the queue is
 * empty.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace LuaFramework {
    /// <summary>
    /// Runs queued events on a worker thread; their callbacks run on the main thread in Update.
    /// </summary>
    public class ThreadManager : Manager {
        static readonly HttpClient http = new HttpClient();
        BlockingCollection<Action> events = new BlockingCollection<Action>();
        ConcurrentQueue<Action> results = new ConcurrentQueue<Action>();

        void Awake() {
            BlockingCollection<Action> queue = events;
            Thread thread = new Thread(() => {
                foreach (Action ev in queue.GetConsumingEnumerable()) ev();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// "UpdateDownload": downloads evParams[0] (url or file path) to evParams[1] (file),
        /// then func(NotiData("UpdateDownload", file)).
        /// </summary>
        public void AddEvent(ThreadEvent ev, Action<NotiData> func) {
            if (ev.Key != "UpdateDownload") {
                Debug.LogWarning("ThreadManager: unknown event " + ev.Key);
                return;
            }
            // Both parameters are read on the caller's thread, so fewer than two throws here,
            // before anything is queued.
            string url = ev.evParams[0].ToString();
            string file = ev.evParams[1].ToString();
            events.Add(() => {
                try {
                    OnDownloadFile(url, file);
                    results.Enqueue(() => { if (func != null) func(new NotiData("UpdateDownload", file)); });
                } catch (Exception e) {
                    string error = e.GetBaseException().Message;
                    // Any failure is caught so the worker keeps running, and only the innermost
                    // exception's message is logged.
                    results.Enqueue(() => Debug.LogError("UpdateDownload " + url + " failed: " + error));
                }
            });
        }

        static void OnDownloadFile(string url, string file) {
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            if (url.StartsWith("http://") || url.StartsWith("https://")) {
                using (HttpResponseMessage res = http.GetAsync(url).Result) {
                    res.EnsureSuccessStatusCode();
                    File.WriteAllBytes(file, res.Content.ReadAsByteArrayAsync().Result);
                }
            } else {
                string src = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                File.Copy(src, file, true);
            }
        }

        void Update() {
            Action done;
            while (results.TryDequeue(out done)) done();
        }

        void OnDestroy() {
            events.CompleteAdding();
        }
    }
}
