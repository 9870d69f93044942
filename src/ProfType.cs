/*
 * Character profession, stored as an int in the server's role info.
 */
public enum ProfType
{
    dianqiuswordsman,
}
