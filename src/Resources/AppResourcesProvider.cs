namespace WebAxsW.Resources
{
		/// <summary>
		/// アプリケーション リソースを提供します。
		/// </summary>
		public class AppResourcesProvider
		{
				private static AppResources _appResources = new AppResources();
				
				/// <summary>
				/// アプリケーション リソースを取得します。
				/// </summary>
				public AppResources AppResources
				{
						get { return _appResources; }
				}
		}
}
