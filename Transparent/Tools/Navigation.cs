namespace Transparent.Tools
{
	using System;
	using System.Collections;

	/// <summary>
	/// What walks content and raises the navigation events.
	/// </summary>
	public interface IContentNavigator
	{
	}

	public class ControlFlowEventArgs : EventArgs
	{
	}

	public delegate void ContentNavigationChainDelegate( IContentNavigator navigator, object sender, ControlFlowEventArgs e );

	public delegate void ContentNavigationReadOnlyDelegate( IContentNavigator navigator, object sender );

	public delegate void ContentNavigationDelegate( IContentNavigator navigator, ref object sender );

	/// <summary>
	/// The content to navigate.
	/// </summary>
	public class SpecificationNavigation
	{
		public SpecificationNavigation( IList content )
		{
			Content = content;
		}

		public IList Content { get; }
	}

	/// <summary>
	/// Navigates its content as a chain (the source) around one segment (the list) around each
	/// item. Each item is raised read-only, then by reference, and a replaced item is stored back.
	/// </summary>
	public class Exploder : IContentNavigator
	{
		private readonly object _source;
		private readonly SpecificationNavigation _specification;

		public Exploder( object source, string name, SpecificationNavigation specification )
		{
			_source = source;
			_specification = specification;
		}

		public event ContentNavigationChainDelegate BeforeNavigateContentChain;
		public event ContentNavigationReadOnlyDelegate BeforeNavigateContent;
		public event ContentNavigationReadOnlyDelegate OnNavigateReadOnlyContent;
		public event ContentNavigationDelegate OnNavigateContent;
		public event ContentNavigationReadOnlyDelegate AfterNavigateContent;
		public event ContentNavigationReadOnlyDelegate AfterNavigateContentChain;

		public void Execute()
		{
			IList content = _specification.Content;
			BeforeNavigateContentChain?.Invoke( this, _source, new ControlFlowEventArgs() );
			BeforeNavigateContent?.Invoke( this, content );
			for ( int i = 0; i < content.Count; i++ )
			{
				object item = content[ i ];
				OnNavigateReadOnlyContent?.Invoke( this, item );
				if ( OnNavigateContent != null )
				{
					OnNavigateContent( this, ref item );
					if ( !ReferenceEquals( item, content[ i ] ) )
					{
						content[ i ] = item;
					}
				}
			}

			AfterNavigateContent?.Invoke( this, content );
			AfterNavigateContentChain?.Invoke( this, _source );
		}
	}
}
