/// <summary>
/// Fixed integer codes for the Android native plugin, covering dialogs, purchases, licensing,
/// permissions, camera, activity results and calendar months.
/// </summary>
public enum AN_Bool
{
    /// <summary>
    /// Yes is 0 and No is 1, the reverse of a bool-to-int cast, so values must be compared by name.
    /// </summary>
    Yes = 0,
    No = 1
}

public enum AN_CameraCaptureType
{
    Thumbnail = 0,
    FullSizePhoto = 1
}

public enum AN_InAppType
{
    Consumable = 0,
    NonConsumable = 1,
    Subscription = 2
}

public enum AN_LicenseRequestResult
{
    /// <summary>
    /// Licensed is 0 and every error code comes after the retry and not-licensed results.
    /// </summary>
    RESULT_LICENSED = 0,
    RESULT_RETRY = 1,
    RESULT_NOT_LICENSED = 2,
    ERROR_CHECK_IN_PROGRESS = 3,
    ERROR_INVALID_PACKAGE_NAME = 4,
    ERROR_INVALID_PUBLIC_KEY = 5,
    ERROR_MISSING_PERMISSION = 6,
    ERROR_NON_MATCHING_UID = 7,
    ERROR_NOT_MARKET_MANAGED = 8,
    ERROR_UNKNOWN = 9
}

public enum AN_PermissionState
{
    /// <summary>
    /// Denied is -1 rather than 1, so checking for a nonzero value tells you nothing about the
    /// state.
    /// </summary>
    PERMISSION_GRANTED = 0,
    PERMISSION_DENIED = -1
}

public enum AN_PlusBtnAnnotation
{
    ANNOTATION_NONE = 0,
    ANNOTATION_BUBBLE = 1,
    ANNOTATION_INLINE = 2
}

public enum AN_PlusBtnSize
{
    SIZE_SMALL = 0,
    SIZE_MEDIUM = 1,
    SIZE_TALL = 2,
    SIZE_STANDARD = 3
}

public enum AN_PushNotificationService
{
    Google = 0,
    OneSignal = 1,
    Parse = 2
}

public enum AN_SoomlaEventType
{
    /// <summary>
    /// Values start at 1, so a default zero matches no member.
    /// </summary>
    SOOMLA_EVENT_STARTED = 1,
    SOOMLA_EVENT_FINISHED = 2,
    SOOMLA_EVENT_CNACELED = 3,
    SOOMLA_EVENT_FAILED = 4
}

public enum AN_SoomlaSocialProvider
{
    FACEBOOK = 1,
    TWITTER = 2,
    GOOGLE = 3,
    INSTAGRAM = 4
}

public enum AdroidActivityResultCodes
{
    /// <summary>
    /// RESULT_OK is -1 and canceled is 0, so an unset value reads as canceled.
    /// </summary>
    RESULT_OK = -1,
    RESULT_CANCELED = 0,
    RESULT_FIRST_USER = 1
}

public enum AndroidCameraImageFormat
{
    JPG = 0,
    PNG = 1
}

public enum AndroidDialogResult
{
    YES = 0,
    NO = 1,
    RATED = 2,
    REMIND = 3,
    DECLINED = 4,
    CLOSED = 5
}

public enum AndroidMonth
{
    /// <summary>
    /// Months count from zero, with JANUARY at 0 and DECEMBER at 11.
    /// </summary>
    JANUARY = 0,
    FEBRUARY = 1,
    MARCH = 2,
    APRIL = 3,
    MAY = 4,
    JUNE = 5,
    JULY = 6,
    AUGUST = 7,
    SEPTEMBER = 8,
    OCTOBER = 9,
    NOVEMBER = 10,
    DECEMBER = 11
}
