/*
 * Base for views: Init gives each view its own message manager, and Update is an overridable hook.
 */
using UnityEngine;
using com.fennerel.Messages;

/// <summary>
/// 视图层基类：界面事件通过自己的消息管理器发给逻辑层。
/// </summary>
public class BaseView : MonoBehaviour
{
    public MessageManager messageManager;

    public virtual void Init()
    {
        messageManager = new MessageManager();
    }

    public virtual void Update()
    {
    }
}
