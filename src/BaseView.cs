using UnityEngine;

/// <summary>
/// A view of a page. It preloads its assets only when StartPreLoad is called.
/// </summary>
public class BaseView : BasePageManager
{
}
