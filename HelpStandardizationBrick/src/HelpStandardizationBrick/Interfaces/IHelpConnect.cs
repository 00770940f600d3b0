using System;

namespace HelpStandardizationBrick.Interfaces
{
	/// <summary>
	/// Intended for use in other apps/plugins. Should be exposed to these.
	/// </summary>
	public interface IHelpConnect
	{
		/// <summary>
		/// Display a help url
		/// </summary>
		/// <param name="url">The help url</param>
		void DisplayUrl(Uri url);

		/// <summary>
		/// Display the help book defined
		/// If not found, the Help Standardization environment should somehow notify the user and display something meaningful instead
		/// </summary>
		/// <param name="helpBook"></param>
		void DisplayHelpBook(string helpBook);

		/// <summary>
		/// Display the default landing page
		/// </summary>
		void DisplayLandingPage();

		/// <summary>
		/// Display the help book topic defined by the TopicId
		/// If the help book is not found the default landing page is displayed
		/// If the topic id is not found the first topic in the help book is displayed
		/// </summary>
		/// <param name="helpBook">The title of the book</param>
		/// <param name="helpTopicId">The topic of the book</param>
		void DisplayHelpBookTopic(string helpBook, string helpTopicId);

		/// <summary>
		/// Display the help index
		/// The environment must display the index file and mark the index group given by helpIndex if the index is found.
		/// If not found, the help index file is displayed in the defualt focus.
		/// </summary>
		/// <param name="helpIndex">The part of the index description that must be marked in the index tree.</param>
		void DisplayHelpBookIndex(string helpIndex);

		/// <summary>
		/// Display the help index
		/// The environment must display the index file and mark the index group given by helpIndex if the index is found.
		/// If not found, the help index file is displayed in the defualt focus.
		/// If the book name is not found, or book name is null, or the default book name, the help index file is displayed in the defualt focus marked with helpIndex if it is found.
		/// </summary>
		/// <param name="helpBook">The title of the book</param>
		/// <param name="helpIndex">The part of the index description that must be marked in the index tree.</param>
		void DisplayHelpBookIndex(string helpBook, string helpIndex);

		/// <summary>
		/// Displays a virtual landing page includes the targeted virtual landing page content.
		/// Examples of virtual landing pages could be the power-users section or first steps section.
		/// </summary>
		/// <param name="vLpPath">Virtual landing page path</param>
		void DisplayVirtualLandingPage(string vLpPath);
		
		/// <summary>
		/// This method returns an Url to the default landing page
		/// </summary>
		/// <returns>an Url to the default landing page</returns>
		Uri GetLandingPageUrl();

		/// <summary>
		/// This method returns an Url to a virtual landing page
		/// </summary>
		/// <param name="vLpPath">Virtual landing page path</param>
		/// <returns>an Url to a virtual landing page</returns>
		Uri GetVirtualLandingPageUrl(string vLpPath);

		/// <summary>
		/// This method returns an Url to a help book
		/// </summary>
		/// <param name="helpBook">helpBook is optional - null means product default. This is the product name of the book in question to get a help Url for.</param>
		/// <returns>an Url to a help book</returns>
		Uri GetHelpBookUrl(string helpBook);

		/// <summary>
		/// This method returns an Url to a help book topic
		/// </summary>
		/// <param name="helpBook">helpBook is optional - null means product default. This is the product name of the book in question to get a help Url for.</param>
		/// <param name="helpTopicId">The id of what we are looking for. The customer will see a title in his language that should be decidable on this id</param>
		/// <returns>an Url to a help book topic</returns>
		Uri GetHelpBookTopicUrl(string helpBook, string helpTopicId);

		/// <summary>
		/// This method returns an Url to a help book index
		/// </summary>
		/// <param name="helpBook">helpBook is optional - null means product default</param>
		/// <param name="helpIndex">The group in the index/indices - separator ','</param>
		/// <returns>an Url to a help book index</returns>
		Uri GetHelpBookIndexUrl(string helpBook, string helpIndex);

		/// <summary>
		/// This method returns an Url to a help book index
		/// </summary>
		/// <param name="helpIndex">The group in the index/indices - separator ','</param>
		/// <returns>an Url to a help book index</returns>
		Uri GetHelpBookIndexUrl(string helpIndex);
	}
}
