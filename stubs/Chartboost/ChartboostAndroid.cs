// Stand-in for the Chartboost Android driver: the plain stand-in driver under its Android name.
public class ChartboostAndroid : ChartboostDriver
{
}
