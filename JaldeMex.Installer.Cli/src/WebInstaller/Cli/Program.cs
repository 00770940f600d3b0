/*
 * Console entry point of the installer. Main lets only one instance run at a time through a named
 * mutex, requires administrator rights, sets up logging and English culture, builds the Autofac
 * container and passes the arguments to Run. Run routes them to one of two CommandLineParser verb
 * sets, product actions (install, uninstall, update) or queries (versions, products, components,
 * sets, offline medium, offer code), and each parsed verb's handler delegates to the shared
 * CommandHandler. Listing handlers render through one reused ConsoleTable field, so each must
 * create headers before adding rows and write the table before the next one starts.
 */
using Autofac;
using ConsoleTables;
using CommandLine;
using Logging;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.WebInstaller.Cli.Options;
using JaldeMex.WebInstaller.Cli.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;

namespace JaldeMex.WebInstaller.Cli
{
	public class Program
	{
		#region Properties

		/// <summary>
		/// Resolved from the container in Main; every verb handler delegates its work to it.
		/// </summary>
		private CommandHandler _base;
		/// <summary>
		/// Mutex name; while another process holds a mutex with this name, Main refuses to start.
		/// </summary>
		private const string UniqueId = "Machine_Expert_Installer_FDB75AD6-089B-4BE3-B338-0175C3FD681C";
		/// <summary>
		/// Table currently being filled; AddConsoleTableHeaders replaces it, so consecutive
		/// listings such as the components and sets tables each start empty.
		/// </summary>
		private ConsoleTable _consoleTable;
		/// <summary>
		/// Set by Run before parsing; when false, HandleParseError does not exit, so help output
		/// from both parsers can be shown in turn.
		/// </summary>
		private bool _showErrorTypes;

		#endregion

		#region Methods

		public static void Main(string[] args)
		{
			Console.Title = "Command Line Installation - Machine Expert Installer";

			// Created without initial ownership; the using block disposes the handle when Main
			// leaves it.
			using( var mutex = new Mutex( false, UniqueId ) )
			{
				// A zero timeout makes WaitOne return at once: true if this process acquired the
				// mutex, false if another instance holds it.
				if( mutex.WaitOne( 0, false ) )
				{
					if( !IsAdmin() )
					{
						Console.WriteLine( Resources.StartCliWithAdminRights );
						// Environment.Exit ends the process here, so everything below runs only
						// with administrator rights.
						Environment.Exit( -1 );
					}

					Utility.CreateLogFile();
					UpdateLog.Info( Resources.ApplicationStarted );
					// Both the UI culture and the default thread culture are set to English, so
					// resource strings and formatting come out in English.
					Thread.CurrentThread.CurrentUICulture = new CultureInfo( "en" );
					CultureInfo.DefaultThreadCurrentCulture = new CultureInfo( "en" );
					// Every IBaseService registration is InstancePerLifetimeScope, and it is
					// resolved from the root container here, so each service is effectively
					// created once per run.
					var container = Container.RegisterServices().Build();

					var app = new Program { _base = container.Resolve<CommandHandler>() };
					app.Run( args );
					// Returning leaves the using block, which disposes the mutex.
					return;
				}

				// Reached only when WaitOne failed because another instance owns the mutex.
				Console.WriteLine( Resources.ApplicationIsAlreadyRunning );
				Environment.Exit( -1 );
			}
		}

		/// <summary>
		/// Run Handlers.
		/// </summary>
		/// <param name="args">The arguments.</param>
		private void Run( IReadOnlyList<string> args )
		{
			// For no arguments or help, both parsers run one after the other so each prints help
			// for its own verbs; _showErrorTypes false keeps the first parser's failure from
			// exiting.
			if( args.Count == 0 || args[0] == "help" || args[0] == "--help" )
			{
				_showErrorTypes = false;
				ProductActionParser( args );
				ParseDefaultCommands( args );
				return;
			}

			_showErrorTypes = true;

			// Hyphens are stripped and Enum.IsDefined compares names case-sensitively, so the
			// first argument must equal a ProductActions member name once its hyphens are removed.
			if( args.Count > 0 && Enum.IsDefined( typeof( ProductActions ), args[0].Replace( "-", "" ) ) )
			{
				ProductActionParser( args );
				return;
			}

			// Every other first argument, including unknown verbs, goes to the query parser, whose
			// parse error then exits with -1.
			ParseDefaultCommands( args );
		}

		/// <summary>
		/// Parse Default commands.
		/// </summary>
		/// <param name="args">The arguments.</param>
		private void ParseDefaultCommands( IReadOnlyList<string> args )
		{
			// Parser.Default prints its own help and error text; only the WithParsed whose type
			// matches the parsed verb runs.
			Parser.Default.ParseArguments<Helper, MeiVersion, InstalledProducts, AvailableProducts, AvailableVersions, ProductComponentsStatus, OfflineMediumCreator, LocalOfferCode, AvailableSets, AvailableComponents>( args )
			.WithParsed<Helper>( RunOptionsAndReturnExitCode )
			.WithParsed<MeiVersion>( GetMeiVersion )
			.WithParsed<InstalledProducts>( GetInstalledProducts )
			.WithParsed<AvailableProducts>( GetAvailableProducts )
			.WithParsed<AvailableVersions>( GetAvailableVersions )
			.WithParsed<ProductComponentsStatus>( GetProductComponentStatus )
			.WithParsed<OfflineMediumCreator>( CreateOfflineMedium )
			.WithParsed<LocalOfferCode>( ActivateLocalOfferCode )
			.WithParsed<AvailableComponents>( GetAvailableComponents )
			.WithParsed<AvailableSets>( GetAvailableSets )
			.WithNotParsed( HandleParseError );
		}

		/// <summary>
		/// Each set is shown by its English name; First throws if no entry has language "en", and
		/// only BaseException is caught here.
		/// </summary>
		private void GetAvailableSets( AvailableSets obj )
		{
			Console.WriteLine( Environment.NewLine + Resources.AvailbleSets + Environment.NewLine );
			AddConsoleTableHeaders( new[] { "Set Name" } );

			// The title is printed before the call, so a caught error message appears under it and
			// the table is still written below, then holding only headers.
			try
			{
				var result = _base.GetAvailableSets( obj );
				if( result != null )
				{
					foreach( var set in result )
					{
						AddValuesToConsoleRow( new object[]
					 {
						 set.Name.First( name => name.Language == "en" ).Text
					 } );
					}
				}
			}
			catch( BaseException exception )
			{
				Console.WriteLine( exception.Message );
			}

			WriteToConsole();
		}

		/// <summary>
		/// The label column is the component file name without its extension, for example
		/// "C:\data\abc.xml" becomes "abc".
		/// </summary>
		private void GetAvailableComponents( AvailableComponents obj )
		{
			Console.WriteLine( Environment.NewLine + Resources.AvailableComponents + Environment.NewLine );
			AddConsoleTableHeaders( new[] { "Component Name", "Component Version", "Component Build", "Component Label" } );

			try
			{
				var result = _base.GetAvailableComponents( obj );

				if( result != null )
				{
					foreach( var component in result )
					{
						AddValuesToConsoleRow( new object[]
						{
						component.Name,
						component.XmlVersion,
						component.XmlBuild,
						Path.GetFileNameWithoutExtension(component.ValviliaFile.File)
						} );
					}
				}
			}
			catch( BaseException exception )
			{
				Console.WriteLine( exception.Message );
			}

			WriteToConsole();
		}

		private void ActivateLocalOfferCode( LocalOfferCode obj )
		{
			_base.ActivateLocalOfferCode( obj );
		}

		/// <summary>
		/// Product Action Parser.
		/// </summary>
		/// <param name="args">The arguments.</param>
		private void ProductActionParser( IEnumerable<string> args )
		{
			// Product verbs; the handler method names do not always match their verb, so each
			// verb's target is given by its WithParsed type.
			Parser.Default.ParseArguments<InstallAddOn, InstallLatestAddOns, InstallAddOns, AvailableAddOns, UnInstallLatestAddOns, InstallProduct, UnInstallProduct, InstallSets, UnInstallSets, InstallLatestComponents, InstallComponents, UnInstallLatestComponents, UnInstallComponents, UpdateProduct, UnInstallAddOns>( args )
			.WithParsed<InstallAddOn>( InstallAddOn )
			.WithParsed<InstallLatestAddOns>( InstallAddOns )
			.WithParsed<InstallAddOns>( InstallAddOnByLabel )
			.WithParsed<AvailableAddOns>( GetAvailableAddOns )
			.WithParsed<UnInstallLatestAddOns>( UnInstallLatestAddOns )
			.WithParsed<InstallProduct>( InstallFullProduct )
			.WithParsed<UnInstallProduct>( UnInstallFullProduct )
			.WithParsed<InstallSets>( InstallSets )
			.WithParsed<UnInstallSets>( UnInstallSets )
			.WithParsed<InstallLatestComponents>( InstallLatestComponents )
			.WithParsed<InstallComponents>( InstalledComponents )
			.WithParsed<UnInstallLatestComponents>( UnInstallLatestComponents )
			.WithParsed<UnInstallComponents>( UnInstallComponents )
			.WithParsed<UpdateProduct>( UpdateProduct )
			.WithParsed<UnInstallAddOns>( UnInstallAddOns )
			.WithNotParsed( HandleParseError );
		}

		/// <summary>
		/// The "Latest" verbs pass SortType.ByDate, while the label-based verbs pass
		/// SortType.ByLabel to the same CommandHandler method.
		/// </summary>
		private void UnInstallLatestAddOns( UnInstallLatestAddOns obj )
		{
			_base.UnInstallAddOns( obj, SortType.ByDate );
		}

		/// <summary>
		/// Unlike the other listings, this one neither catches BaseException nor checks the result
		/// for null before reading Count.
		/// </summary>
		private void GetAvailableAddOns( AvailableAddOns obj )
		{
			Console.WriteLine( Environment.NewLine + Resources.AvailableAddOns + Environment.NewLine );
			AddConsoleTableHeaders( new[] { "AddOn", "Version", "Build", "Label" } );
			IReadOnlyCollection<AddOnDTO> addOns = _base.GetAvailableAddOns( obj );

			if( addOns.Count > 0 )
				foreach( AddOnDTO addOn in addOns )
					AddValuesToConsoleRow( new object[]
					{
						addOn.ContainerComponent.Manifest.Name,
						addOn.ContainerComponent.Manifest.XmlVersion,
						addOn.ContainerComponent.Manifest.XmlBuild,
						Path.GetFileNameWithoutExtension(addOn.ContainerComponent.Manifest.ValviliaFile.File)
					} );

			WriteToConsole();
		}

		/// <summary>
		/// Handles the InstallAddOns verb; InstallLatestAddOns is handled by the method named
		/// InstallAddOns below.
		/// </summary>
		private void InstallAddOnByLabel( InstallAddOns obj )
		{
			_base.InstallAddOns( obj, SortType.ByLabel );
		}

		private void InstallAddOns( InstallLatestAddOns obj )
		{
			_base.InstallAddOns( obj, SortType.ByDate );
		}

		private void InstallAddOn( InstallAddOn obj )
		{
			_base.InstallAddOn( obj );
		}

		private void UpdateProduct( UpdateProduct obj )
		{
			_base.UpdateProduct( obj );
		}

		private void UnInstallComponents( UnInstallComponents obj )
		{
			_base.UnInstallComponents( obj, SortType.ByLabel );
		}

		private void UnInstallLatestComponents( UnInstallLatestComponents obj )
		{
			_base.UnInstallComponents( obj, SortType.ByDate );
		}

		/// <summary>
		/// Handles the InstallComponents verb; it shares InstallLatestComponents with the Latest
		/// verb and differs only in SortType.ByLabel.
		/// </summary>
		private void InstalledComponents( InstallComponents obj )
		{
			_base.InstallLatestComponents( obj, SortType.ByLabel );
		}

		private void InstallLatestComponents( InstallLatestComponents obj )
		{
			_base.InstallLatestComponents( obj, SortType.ByDate );
		}

		private void UnInstallSets( UnInstallSets obj )
		{
			_base.UnInstallSets( obj );
		}

		private void InstallSets( InstallSets obj )
		{
			_base.InstallSets( obj );
		}

		private void UnInstallFullProduct( UnInstallProduct obj )
		{
			_base.UnInstallFullProduct( obj );
		}

		private void InstallFullProduct( InstallProduct obj )
		{
			_base.InstallFullProduct( obj );
		}

		private void CreateOfflineMedium( OfflineMediumCreator obj )
		{
			// Wait blocks until the asynchronous creation finishes, so the process cannot exit
			// first; a failure surfaces as an AggregateException.
			_base.CreateOfflineMedium( obj ).Wait();
		}

		private void UnInstallAddOns( UnInstallAddOns obj )
		{
			_base.UnInstallAddOns( obj, SortType.ByLabel );
		}

		/// <summary>
		/// Get Product Component Status.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void GetProductComponentStatus( ProductComponentsStatus obj )
		{
			var installedProducts = _base.GetInstalledProducts();
			if( installedProducts.Count > 0 )
				foreach( var installedProduct in installedProducts )
				{
					Console.WriteLine( Resources.Product + installedProduct.Name + " " + installedProduct.Version + " " + installedProduct.Build );
					DisplayComponentsList( installedProduct );
					DisplaySetsList( installedProduct );
				}
			else
				Console.WriteLine( Resources.NotFoundInstalledProducts );
		}

		private void DisplayComponentsList( InstallerProductConfigurationDTO installedProduct )
		{
			Console.WriteLine( Resources.LoadingComponentList );
			var components = installedProduct.Components;
			// Type column: an external component wins over the add-on flag, and anything else is
			// shown as "Product".
			AddConsoleTableHeaders( new[] { "Component Name", "Component Version", "Component Build", "Component Label", "Type", "InstallationStatus" } );
			foreach( var component in components )
			{
				AddValuesToConsoleRow( new object[]
				{
						component.Name,
						component.Manifest.XmlVersion,
						component.Manifest.XmlBuild,
						component.Label,
						component.IsExternalComponent?"External Component":component.IsAddOn?"AddOn/Patch":"Product",
						component.IsInstalled
				} );
			}

			WriteToConsole();
		}

		private void DisplaySetsList( InstallerProductConfigurationDTO installedProduct )
		{
			Console.WriteLine( Environment.NewLine + Resources.ProductSetsStatus + Environment.NewLine );
			Console.WriteLine( Resources.UpdatingSetnstallationStatus );

			AddConsoleTableHeaders( new[] { "SetName", "InstallationStatus" } );
			// This overload takes the product DTO and returns sets carrying their installation
			// status.
			var availabaleSets = _base.GetAvailableSets( installedProduct );

			foreach( var setDto in availabaleSets )
				AddValuesToConsoleRow( new object[]
				{
						setDto.Name.First(name => name.Language=="en").Text,
						setDto.InstallationStatus
				} );

			WriteToConsole();
		}

		/// <summary>
		/// Get Available Versions.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void GetAvailableVersions( AvailableVersions obj )
		{
			var versions = _base.GetVersions( obj );

			Console.WriteLine( Environment.NewLine + Resources.AvailbleVersions + Environment.NewLine );
			AddConsoleTableHeaders( new[] { "Product Name", "Product Version", "Product Build", "IsInstalled" } );

			// A null or empty result leaves the table with only headers, which is still written.
			if( versions != null && versions.Count > 0 )
				foreach( IVersion catalog in versions )
					AddValuesToConsoleRow( new object[] { catalog.Id, catalog.Version.ToString(), catalog.Build, catalog.IsInstalled } );

			WriteToConsole();
		}

		/// <summary>
		/// Get Available Products.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void GetAvailableProducts( AvailableProducts obj )
		{
			Console.WriteLine( Environment.NewLine + Resources.AvailableProducts + Environment.NewLine );
			AddConsoleTableHeaders( new[] { "ProductName", "ProductId" } );
			var products = _base.GetProducts( obj );

			if( products != null && products.Count > 0 )
				foreach( IProduct product in products )
					AddValuesToConsoleRow( new object[]
					{
						product.Name,
						product.Id
					} );

			WriteToConsole();
		}

		/// <summary>
		/// Writes the current table, so AddConsoleTableHeaders must have run first or _consoleTable
		/// is still null.
		/// </summary>
		private void WriteToConsole()
		{
			_consoleTable.Write( Format.Minimal );
		}

		/// <summary>
		/// Replaces any previous table, discarding rows not yet written.
		/// </summary>
		private void AddConsoleTableHeaders( string[] headers )
		{
			_consoleTable = new ConsoleTable( headers );
		}

		private void AddValuesToConsoleRow( object[] values )
		{
			_consoleTable.AddRow( values );
		}

		/// <summary>
		/// Get installed products.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void GetInstalledProducts( InstalledProducts obj )
		{
			// The result is iterated without a null check, unlike the products and versions
			// listings.
			var products = _base.GetInstalledProducts();

			Console.WriteLine( Environment.NewLine + Resources.InstalledProducts + Environment.NewLine );
			AddConsoleTableHeaders( new[] { "Product Name", "Product Id", "Product Version", "Product Build" } );

			foreach( InstallerProductConfigurationDTO product in products )
			{
				AddValuesToConsoleRow( new object[] { product.Name, product.Id, product.Version, product.Build } );
			}

			WriteToConsole();
		}

		/// <summary>
		/// Get the web installer version.
		/// </summary>
		/// <param name="meiVersion">The MEI version.</param>
		private void GetMeiVersion( MeiVersion meiVersion )
		{
			var version = _base.GetMeiVersion();

			// Both null and empty count as no installer found.
			if( string.IsNullOrEmpty( version ) )
			{
				Console.WriteLine( Resources.NotFoundMachineExpertInstaller );
				return;
			}

			Console.WriteLine( Resources.MEIVersionNumber + version );
		}

		/// <summary>
		/// Run Options and Return Exit Code.
		/// </summary>
		/// <param name="opts">The opts.</param>
		private void RunOptionsAndReturnExitCode( Helper opts )
		{
			// The options are printed through their ToString.
			Console.WriteLine( Resources.PassedOptions + opts );
		}

		/// <summary>
		/// Handle Parse Error for Parser.
		/// </summary>
		/// <param name="errs">The errs.</param>
		private void HandleParseError( IEnumerable<Error> errs )
		{
			// The parser has already printed its errors, so this only sets exit code -1 for real
			// commands; in help mode parsing just ends.
			if( _showErrorTypes )
				Environment.Exit( -1 );
		}

		public void Close()
		{
			_base.CloseMainWindow();
		}

		public static bool IsAdmin()
		{
			// Checks the current Windows identity for the Administrators role; without elevation
			// under UAC this returns false.
			return new WindowsPrincipal( WindowsIdentity.GetCurrent() ).IsInRole( WindowsBuiltInRole.Administrator );
		}

		#endregion
	}

	internal class Printer
	{
	}
}
