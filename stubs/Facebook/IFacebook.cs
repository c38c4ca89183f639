// Stand-in for the Facebook Unity SDK's IFacebook interface (legacy global API). The game names it only in an alias.
public interface IFacebook
{
}
