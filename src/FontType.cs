/// <summary>
/// Font styles to choose from; Default is zero, which is the default value.
/// </summary>
public enum FontType
{ 
    Default,
    Title
}
