namespace Brineria.MVCS
{
	/// <summary>
	/// Application context that lives as long as the Unity application: when the main loop quits,
	/// the context is disposed (through Domain.Kill when it is the domain's application).
	/// </summary>
	public class UnityContext : ApplicationContext
	{
		protected override void OnInitialize()
		{
			base.OnInitialize();

			Bind(typeof(Runtime)).ToConstant(Runtime.Main);
			Runtime.Main.OnQuit += OnQuit;
		}

		private void OnQuit()
		{
			if (ReferenceEquals(Domain.App, this))
				Domain.Kill();
			else
				Dispose();
		}
	}
}
