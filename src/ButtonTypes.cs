/// <summary>
/// Three button kinds; NotDefined is 0, so it is the default.
/// </summary>
public enum ButtonTypes{
    NotDefined,
    Previous,
    Next
}
