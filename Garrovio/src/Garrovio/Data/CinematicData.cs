/*
 * Maps a cutscene type to its scene name; the intro and any unlisted type both give
 * "CinematicEp1Intro".
 */
namespace Garrovio.Data
{
	public class CinematicData 
	{
		public static string GetScene(CinematicType type)
		{
			switch(type)
			{
			case CinematicType.EP1_MID_CUTSCENE: 
				return "CinematicEp1Mid";
			case CinematicType.EP1_END_CUTSCENE: 
				return "CinematicEp1End";
			case CinematicType.INTRO: 
			default:
				return "CinematicEp1Intro";
			}
		}
	}
}
