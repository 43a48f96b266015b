/*
 * Queues one-shot message handlers keyed by their MsgType and runs each one at most once, either
 * on demand through HandleMsg or in bulk when Update is called. A handler is removed right after
 * it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIWinMgr
{
    public UIWinMgr() {}
    private IDictionary<string,IMsgHandler> m_MsgHandlers = new Dictionary<string,IMsgHandler>();

    private static UIWinMgr m_Instance = null;
    public static UIWinMgr Instance()
    {
        if (m_Instance == null)
        {
            m_Instance = new UIWinMgr();
        }

        return m_Instance;
    }

    public void RegisterHandler(IMsgHandler handler)
    {
        if (handler == null)
        {
            return;
        }

        // The first handler registered for a type wins; later handlers with the same MsgType are
        // ignored until the first has run and been removed.
        if (m_MsgHandlers.ContainsKey(handler.MsgType))
        {
            return;
        }

        m_MsgHandlers.Add(handler.MsgType,handler);
    }

    public void HandleMsg(string msgType)
    {
        IMsgHandler handler = null;
        if (m_MsgHandlers.TryGetValue(msgType, out handler))
        {
            if (handler != null)
            {
                handler.Handle();
                m_MsgHandlers.Remove(msgType);
            }
        }
    }

    public void Update()
    {
        if (m_MsgHandlers != null)
        {
            IMsgHandler handler = null;
            // The keys are copied first because removing entries from the dictionary while
            // enumerating it would throw.
            var enumer = new List<string>(m_MsgHandlers.Keys);
            foreach (var key in enumer)
            {
                if (m_MsgHandlers.TryGetValue(key, out handler))
                {
                    if (handler != null)
                    {
                        handler.Handle();
                        m_MsgHandlers.Remove(key);
                    }
                }
            }
        }
    }

}
