/*
 * Read-only holder for a message: a sender object and a dictionary of extra values. The name
 * passed in is stored, but no accessor exposes it.
 */
using System.Collections.Generic;

public class Notification
{
    private string _name;
    private object _object;
    private Dictionary<string, object> _userInfo;

    public Notification(string name, object obj, Dictionary<string, object> userInfo)
    {
        this._name = name;
        this._object = obj;
        this._userInfo = userInfo;
    }

    public object Object
    {
        get
        {
            return this._object;
        }
    }

    public Dictionary<string, object> UserInfo
    {
        get
        {
            return this._userInfo;
        }
    }
}
