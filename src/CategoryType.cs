/// <summary>
/// Plain enumeration whose values are implicitly numbered 0 to 3 in declaration order.
/// </summary>
public enum CategoryType
{
    Main,
    Control,
    CustomButton,
    Staff
}
