/*
 * Base for logic objects: Start stores the paired view, creates a fresh message manager, then runs
 * the subclass OnStart hook.
 */
using com.fennerel.Messages;

/// <summary>
/// 逻辑层基类：持有对应的视图和自己的消息管理器。
/// </summary>
public class BaseLogic
{
    public MessageManager messageManager;

    public BaseView baseView;

    public void Start(BaseView view)
    {
        baseView = view;
        messageManager = new MessageManager();
        OnStart();
    }

    protected virtual void OnStart()
    {
    }
}
