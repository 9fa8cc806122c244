/// <summary>
/// Something config data is read from.
/// </summary>
public abstract class ConfigSource
{
}
