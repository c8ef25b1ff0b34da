// The graphics quality level the device runs at.
namespace Valbezo
{
	public class QualityConfigSystem
	{
		private static QualityConfigSystem _instance;

		public static QualityConfigSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new QualityConfigSystem();
				}
				return _instance;
			}
		}

		public QualityConfig CurrentConfig
		{
			get { return QualityConfig.High; }
		}
	}
}
