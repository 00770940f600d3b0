/*
 * Internal interface holding offline help settings and a call that shows a management window.
 */
using System;

namespace HelpStandardizationBrick.Interfaces
{
	interface IHelpManagement
	{
		bool OfflineHelpManagment { get; set; }
		bool CheckForSignatureFiles { get; set; }
		Uri OfflineHelpSourcePath { get; set; }
		void ShowHelpStandardizationManagementWindow();
	}
}
