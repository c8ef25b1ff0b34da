// The profile screen's tabs, in the order ProfilYetiScreen indexes its panel and sprite arrays.
public enum Profil_Yeti
{
	STATS = 0,
	COLLECTION = 1,
}
