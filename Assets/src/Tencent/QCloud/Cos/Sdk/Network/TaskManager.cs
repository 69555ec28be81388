/*
 * Keeps one process-wide TaskManager that holds a first-in, first-out queue of HttpTask records,
 * each carrying a request, its result and the success and failure callbacks. getInstance creates
 * the manager on first use, and Enqueue and Dequeue share one private lock object, so producers
 * and consumers on different threads can use the queue at the same time.
 */
using System.Collections.Generic;
using COSXML.Model;
using COSXML.Callback;

namespace Tencent.QCloud.Cos.Sdk.Network
{  
    /// <summary>
    /// A plain record with no behaviour of its own; every field is internal, so only code in the
    /// same assembly can fill it in or read it.
    /// </summary>
    public class HttpTask{
        internal CosRequest cosRequest;
        internal CosResult cosResult;
        internal bool isSchedue;
        internal OnSuccessCallback<CosResult> successCallback;
        internal OnFailedCallback failCallback;
    }
    public class TaskManager
    {
        private Queue<HttpTask> httpTasks;
        /// <summary>
        /// Created lazily by getInstance and never replaced afterwards.
        /// </summary>
        private static TaskManager instance;
        private object sync;
        private TaskManager(){
            // 30 is only the starting capacity; the queue grows past it as needed.
            this.httpTasks = new Queue<HttpTask>(30);
            this.sync = new object();
        }

        public static TaskManager getInstance(){
            // The check and the creation are both done under the type lock, so two threads racing
            // here still end up sharing one instance.
            lock (typeof(TaskManager)) {
                if (instance == null) {
                    instance = new TaskManager ();    
                }
            }
            return instance;
        }

        public void Enqueue(HttpTask httpTask) {
            lock (this.sync) {
                this.httpTasks.Enqueue (httpTask);
            }
        }

        /// <summary>
        /// Returns null when the queue is empty instead of throwing, so callers must check for
        /// null.
        /// </summary>
        public HttpTask Dequeue() {
            HttpTask httpTask = null;
            lock (this.sync) {
                if (this.httpTasks.Count != 0) {
                    httpTask = this.httpTasks.Dequeue ();    
                }
            }
            return httpTask;     
        }
    }
}
