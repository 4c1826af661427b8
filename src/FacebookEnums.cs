/// <summary>
/// Integer codes for the Facebook plugin's requests, profile data, permissions and HTTP calls.
/// </summary>
public enum FB_AppRequestState
{
    Pending = 0,
    Deleted = 1
}

public enum FB_Gender
{
    /// <summary>
    /// Values start at 1, so a zero value matches no gender.
    /// </summary>
    Male = 1,
    Female = 2
}

public enum FB_HttpMethod
{
    GET = 0,
    POST = 1,
    DELETE = 2
}

public enum FB_PermissionStatus
{
    Granted = 0,
    Declined = 1
}

public enum FB_ProfileImageSize
{
    large = 0,
    normal = 1,
    small = 2,
    square = 3
}

public enum FB_RequestActionType
{
    Send = 0,
    AskFor = 1,
    Turn = 2,
    Undefined = 3
}
