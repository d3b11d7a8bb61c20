/*
 * Starts named background threads and keeps them in a list so they can later be stopped by name;
 * ThreadOpenAndClose pairs each thread with its name.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace AssistGameHelper
{
    public class ThreadHelper//线程多开管理帮助类
    {
        public List<ThreadOpenAndClose> list;

        public ThreadHelper()
        {
            list = new List<ThreadOpenAndClose>();
        }
        /// <summary>
        /// These are background threads, so they do not keep the process alive. Each is recorded
        /// only after Start, and names may repeat.
        /// </summary>
        public void ThreadHelp(ThreadStart Method, string name)//线程呼叫
        {
            Thread thread = new Thread(Method);
            thread.IsBackground = true;
            thread.Start();
            list.Add(new ThreadOpenAndClose(thread, name));
        }
        /// <summary>
        /// Same as the overload above, but temp is handed to the thread method as its argument.
        /// </summary>
        public void ThreadHelp(ParameterizedThreadStart parmet, object temp, string name)
        {
            Thread thread = new Thread(parmet);
            thread.IsBackground = true;
            thread.Start(temp);
            list.Add(new ThreadOpenAndClose(thread, name));
        }
        /// <summary>
        /// For each given name, only the first list entry with that name is aborted and removed;
        /// names not found are ignored. Abort raises ThreadAbortException inside the target thread.
        /// </summary>
        public void AbortThread(string[] name)//终止线程
        {
            if (list != null)
            {
                for (int i = 0; i < name.Length; i++)
                {
                    //Predicate 委托 是一个泛型委托  返回 　bool  类型
                    ThreadOpenAndClose open = list.Find(openthread => openthread.Name == name[i]);
                    if (open != null)
                    {
                        open.Thread.Abort();
                        list.Remove(open);
                    }
                }
            }
        }
    }
    public class ThreadOpenAndClose
    {
        private Thread thread;
        private string name;
        public Thread Thread
        {
            get { return thread; }
            set { thread = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public ThreadOpenAndClose(Thread td,string name)
        {
            Name = name;
            Thread = td;
        }
    }

}
