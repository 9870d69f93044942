/*
 * Character gender, stored as an int in the server's role info.
 */
public enum GenderType
{
    male,
}
