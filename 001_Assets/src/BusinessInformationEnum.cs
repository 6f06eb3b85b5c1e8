/// <summary>
/// Keys for business information; ApiKey is explicitly zero and the rest follow in order.
/// </summary>
public enum BusinessInformationEnum
{
    ApiKey = 0,
    AuthKey,
    CollectionKey,
    Api,
    DeviceId,
    PreviousMedia,
    NextMedia
}
