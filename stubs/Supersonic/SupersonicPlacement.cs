// Stand-in for the Supersonic (ironSource) ads SDK's SupersonicPlacement (the rewarded placement of a watched video);
// the game reads none of its members.
public class SupersonicPlacement
{
}
