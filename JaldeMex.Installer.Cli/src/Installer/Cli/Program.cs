/*
 * Runs a Windows console front end for the installer: it permits one running instance, demands
 * administrator rights, sets up logging, culture and an Autofac container, then routes the command
 * line to one of three CommandLineParser verb sets. Product verbs, CDS package verbs and query
 * verbs each map to a handler that either forwards the parsed options to the resolved
 * CommandHandler or prints its results. Every listing method follows the same order on the shared
 * _consoleTable field: set the headers, add rows, then write. Parse failures end the process with
 * exit code -1 unless the run is only showing help.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Autofac;
using CommandLine;
using ConsoleTables;
using JaldeMex.Installer.Cli.Options;
using JaldeMex.Installer.Cli.Properties;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Logging;

namespace JaldeMex.Installer.Cli
{
    using Environment = System.Environment;

    /// <summary>
    /// Entry class that also serves as the verb dispatcher; Main creates a single instance, and
    /// every handler below runs on it.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Resolved from the Autofac container in Main; every install, query and CDS package action
        /// goes through it, so it must be set before any verb handler runs.
        /// </summary>
        private CommandHandler _commandHandler;
        /// <summary>
        /// Name of the system-wide mutex that Main uses to detect whether another instance is
        /// already running.
        /// </summary>
        private const string UniqueId = @"Machine_Expert_Installer_FDB75AD6-089B-4BE3-B338-0175C3FD681C";
        /// <summary>
        /// The table currently being built; AddConsoleTableHeaders replaces it, so each listing
        /// starts from an empty table and rows never leak between listings.
        /// </summary>
        private ConsoleTable _consoleTable;
        /// <summary>
        /// Set by Run before any parser is called and read by HandleParseError: true ends the
        /// process on a parse error, false lets the help pass carry on through all three parsers.
        /// </summary>
        private bool _exitOnParseError;

        /// <summary>
        /// Order matters: single-instance check, admin check, log file, culture, container, then
        /// dispatch; a failed check exits before a log file is created.
        /// </summary>
        public static void Main(string[] args)
        {
            // Sets the console window caption for the run.
            Console.Title = "Command Line Installation - Machine Expert Installer";
            // The using block keeps the named mutex open for the whole run, so a second process
            // cannot get it while this one is working.
            using (var mutex = new Mutex(false, UniqueId))
            {
                // A zero timeout tests the mutex without blocking; false means another process
                // already owns it.
                if (mutex.WaitOne(0, false))
                {
                    // Permission if CLi is running with administrator privileges
                    if (!IsAdmin())
                    {
                        // Without administrator rights the message is printed and the process
                        // exits with -1 before logging starts.
                        Console.WriteLine(Resources.StartCliWithAdminRights);
                        Environment.Exit(-1);
                    }

                    //Call for Starting up Log information
                    UpdateLog.CreateLogFile();
                    // CreateLogFile runs before the first Info call so that the start message has
                    // a file to go to.
                    UpdateLog.Info(Resources.ApplicationStarted);

                    //Call for Setting up the Culture
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                    // The UI culture is fixed to English for this thread and the default culture
                    // for threads created later is also English, so output formatting does not
                    // depend on the machine locale.
                    CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en");

                    //Call for Registering all services in Autofac
                    var container = Container.RegisterServices().Build();

                    // Records the raw arguments joined by spaces, e.g. args {"InstallProduct",
                    // "-p", "X"} is logged as "InstallProduct -p X".
                    UpdateLog.Info("Command Line input: " + string.Join(" ", args));

                    // _commandHandler must be set before Run, because every verb handler calls through it.
                    var program = new Program { _commandHandler = container.Resolve<CommandHandler>() };
                    // Run returns only after the chosen handler finishes; the mutex is then
                    // disposed when the using block ends.
                    program.Run(args);
                }
                else
                {
                    // Reached when WaitOne(0) fails; the second instance prints a message and
                    // exits with -1 without touching the log.
                    Console.WriteLine(Resources.ApplicationIsAlreadyRunning);
                    Environment.Exit(-1);
                }
            }
        }

        /// <summary>
        /// Run
        /// </summary>
        /// <param name="args"></param>
        private void Run(IReadOnlyList<string> args)
        {
            // No arguments, "help" or "--help" starts a help pass: all three parsers run with
            // exit-on-error off, so each one prints the help for its own verb set.
            if (args.Count == 0 || args[0] == "help" || args[0] == "--help")
            {
                // Must be false here: the help request itself counts as a parse error to each
                // parser, and exiting would stop the later parsers from printing their help.
                _exitOnParseError = false;
                ProductActionParser(args);
                CDSPackageActionParser(args);
                ParseDefaultCommands(args);
            }
            else
            {
                // A real command gets only one parser, so any parse error ends the run with -1.
                _exitOnParseError = true;

                // Every hyphen is removed and the result is compared case-sensitively to
                // ProductActions names, so "--InstallProduct" and "InstallProduct" both match
                // while "installproduct" falls through to the default parser.
                if (args.Count != 0 && Enum.IsDefined(typeof(ProductActions), args[0].Replace("-", "")))
                {
                    // The CDSPackage test is done on the raw argument, so a matching verb that
                    // contains "CDSPackage" goes to the CDS parser and every other enum match goes
                    // to the product parser.
                    if (args[0].Contains("CDSPackage"))
                    {
                        CDSPackageActionParser(args);
                    }
                    else
                    {
                        ProductActionParser(args);
                    }
                }
                else
                {
                    // Verbs not in ProductActions, such as listing queries, are handled by the
                    // default verb set.
                    ParseDefaultCommands(args);
                }
            }
        }

        /// <summary>
        /// Parse the default commands
        /// </summary>
        /// <param name="args"></param>
        private void ParseDefaultCommands(IReadOnlyList<string> args) =>
            Parser.Default.ParseArguments<Helper, MeiVersion, InstalledProducts, AvailableProducts, AvailableVersions,
                    ProductComponentsStatus, OfflineMediumCreator, LocalOfferCode, AvailableSets, AvailableComponents>(args)
                .WithParsed<Helper>(PrintPassedOptions)
                .WithParsed<MeiVersion>(GetMeiVersion)
                .WithParsed<InstalledProducts>(GetInstalledProducts)
                .WithParsed<AvailableProducts>(GetAvailableProducts)
                .WithParsed<AvailableVersions>(GetAvailableVersions)
                .WithParsed<ProductComponentsStatus>(GetProductComponentStatus)
                .WithParsed<OfflineMediumCreator>(CreateOfflineMedium)
                .WithParsed<LocalOfferCode>(ActivateLocalOfferCode)
                .WithParsed<AvailableComponents>(GetAvailableComponents)
                .WithParsed<AvailableSets>(GetAvailableSets)
                .WithNotParsed(HandleParseError);

        /// <summary>
        ///  Get Available Sets
        /// </summary>
        /// <param name="obj"></param>
        private void GetAvailableSets(AvailableSets obj)
        {
            // Header text is printed before the table so it appears even if fetching the sets
            // throws.
            Console.WriteLine(Environment.NewLine + Resources.AvailbleSets + Environment.NewLine);

            AddConsoleTableHeaders("Set Name");
            // Only BaseException is caught; its message is printed and the table, with any rows
            // added before the throw, is still written.
            try
            {
                var setsList = _commandHandler.GetAvailableSets(obj);
                // A null result leaves a table that holds only its header row.
                if (setsList != null)
                {
                    foreach (var setDto in setsList)
                    {
                        AddValuesToConsoleRow(setDto.Name);
                    }
                }
            }
            catch (BaseException baseException)
            {
                Console.WriteLine(baseException.Message);
            }

            WriteToConsole();
        }

        /// <summary>
        ///  Get Available Components
        /// </summary>
        /// <param name="obj"></param>
        private void GetAvailableComponents(AvailableComponents obj)
        {
            // Same pattern as GetAvailableSets: headers first, then rows, with a caught
            // BaseException still followed by writing the table.
            Console.WriteLine(Resources.AvailableComponents + Environment.NewLine);

            AddConsoleTableHeaders("Component Name", "Component Version", "Component Build", "Component Label");
            try
            {
                var componentsInfoDto = _commandHandler.GetAvailableComponents(obj);
                if (componentsInfoDto != null)
                {
                    foreach (var component in componentsInfoDto)
                    {
                        // The label column drops the file extension, e.g. a label "Pack_1.2.msi"
                        // is shown as "Pack_1.2".
                        AddValuesToConsoleRow(component.Name, component.Version, component.Build, Path.GetFileNameWithoutExtension(component.Label));
                    }
                }
            }
            catch (BaseException baseException)
            {
                Console.WriteLine(baseException.Message);
            }
            WriteToConsole();
        }

        /// <summary>
        /// Activate Local Offer code
        /// </summary>
        /// <param name="obj"></param>
        private void ActivateLocalOfferCode(LocalOfferCode obj)
        {
            // Results and errors from the activation are left to the command handler; nothing is
            // printed here.
            _commandHandler.ActivateLocalOfferCode(obj);
        }

        /// <summary>
        /// Operate the Installed Products
        /// </summary>
        /// <param name="args"></param>
        private void ProductActionParser(IEnumerable<string> args) =>
            Parser.Default.ParseArguments<InstallAddOn, InstallLatestAddOns, InstallAddOns, AvailableAddOns,
                    UnInstallLatestAddOns, InstallProduct, UnInstallProduct, InstallSets, UnInstallSets, InstallLatestComponents,
                    InstallComponents,
                    UnInstallLatestComponents, UnInstallComponents, UpdateProduct, UnInstallAddOns, CollectLogFiles>(args)
                .WithParsed<InstallAddOn>(InstallAddOn)
                .WithParsed<InstallLatestAddOns>(InstallAddOns)
                .WithParsed<InstallAddOns>(InstallAddOnByLabel)
                .WithParsed<AvailableAddOns>(GetAvailableAddOns)
                .WithParsed<UnInstallLatestAddOns>(UnInstallLatestAddOns)
                .WithParsed<InstallProduct>(InstallFullProduct)
                .WithParsed<UnInstallProduct>(UnInstallFullProduct)
                .WithParsed<InstallSets>(InstallSets)
                .WithParsed<UnInstallSets>(UnInstallSets)
                .WithParsed<InstallLatestComponents>(InstallLatestComponents)
                .WithParsed<InstallComponents>(InstallComponents)
                .WithParsed<UnInstallLatestComponents>(UnInstallLatestComponents)
                .WithParsed<UnInstallComponents>(UnInstallComponents)
                .WithParsed<UpdateProduct>(UpdateProduct)
                .WithParsed<UnInstallAddOns>(UnInstallAddOns)
                .WithParsed<CollectLogFiles>(CollectLogFiles)
                .WithNotParsed(HandleParseError);


        /// <summary>
        /// UnInstall the latest AddOns
        /// </summary>
        /// <param name="obj"></param>
        private void UnInstallLatestAddOns(UnInstallLatestAddOns obj) =>
            _commandHandler.UnInstallAddOns(obj, SortTypeDto.Name);

        /// <summary>
        /// Get Available AddOns
        /// </summary>
        /// <param name="obj"></param>
        private void GetAvailableAddOns(AvailableAddOns obj)
        {
            // Unlike the sets and components listings, no BaseException is caught here, and Count
            // is read without a null check.
            Console.WriteLine(Environment.NewLine + Resources.AvailableAddOns + Environment.NewLine);

            AddConsoleTableHeaders("AddOn", "Version", "Build", "Label");
            var addOnInfoDtos = _commandHandler.GetAvailableAddOns(obj);
            if (addOnInfoDtos.Count > 0)
            {
                foreach (var addOn in addOnInfoDtos)
                {
                    AddValuesToConsoleRow(addOn.Name, addOn.Version, addOn.Build, addOn.Label);
                }
            }

            WriteToConsole();
        }

        /// <summary>
        /// Install One Filtered AddOn by File-Name
        /// </summary>
        /// <param name="obj"></param>
        private void InstallAddOnByLabel(InstallAddOns obj)
        {
            // The same handler method as InstallAddOns, but with SortTypeDto.Label, so the add-ons
            // are chosen by their label rather than by name.
            _commandHandler.InstallAddOns(obj, SortTypeDto.Label);
        }

        /// <summary>
        /// Install the latest AddOns
        /// </summary>
        /// <param name="obj"></param>
        private void InstallAddOns(InstallLatestAddOns obj) =>
            _commandHandler.InstallAddOns(obj, SortTypeDto.Name);

        /// <summary>
        /// Install AddOn
        /// </summary>
        /// <param name="obj"></param>
        private void InstallAddOn(InstallAddOn obj) =>
            _commandHandler.InstallAddOn(obj);

        /// <summary>
        /// Update the Product
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateProduct(UpdateProduct obj)
        {
            // Forwards the update options unchanged; any output comes from the command handler.
            _commandHandler.UpdateProduct(obj);
        }

        /// <summary>
        /// Uninstall Components List
        /// </summary>
        /// <param name="obj"></param>
        private void UnInstallComponents(UnInstallComponents obj) =>
            _commandHandler.UnInstallComponents(obj, SortTypeDto.Label);

        /// <summary>
        /// UnInstall latest Components
        /// </summary>
        /// <param name="obj"></param>
        private void UnInstallLatestComponents(UnInstallLatestComponents obj) =>
            _commandHandler.UnInstallComponents(obj, SortTypeDto.Name);

        /// <summary>
        /// Install Components
        /// </summary>
        /// <param name="obj"></param>
        private void InstallComponents(InstallComponents obj) =>
            _commandHandler.InstallLatestComponents(obj, SortTypeDto.Label);

        /// <summary>
        /// Install Latest Components
        /// </summary>
        /// <param name="obj"></param>
        private void InstallLatestComponents(InstallLatestComponents obj) =>
            _commandHandler.InstallLatestComponents(obj, SortTypeDto.Name);

        /// <summary>
        /// UnInstall Sets
        /// </summary>
        /// <param name="obj"></param>
        private void UnInstallSets(UnInstallSets obj)
        {
            // Set uninstall takes no sort type; the options object is passed on as parsed.
            _commandHandler.UnInstallSets(obj);
        }

        /// <summary>
        /// Install Sets
        /// </summary>
        /// <param name="obj"></param>
        private void InstallSets(InstallSets obj)
        {
            _commandHandler.InstallSets(obj);
        }

        /// <summary>
        /// Uninstall Product including its dependencies
        /// </summary>
        /// <param name="obj"></param>
        private void UnInstallFullProduct(UnInstallProduct obj)
        {
            _commandHandler.UnInstallFullProduct(obj);
        }

        /// <summary>
        /// Install Full Product
        /// </summary>
        /// <param name="obj"></param>
        private void InstallFullProduct(InstallProduct obj)
        {
            _commandHandler.InstallFullProduct(obj);
        }

        /// <summary>
        /// Create off-line medium
        /// </summary>
        /// <param name="obj"></param>
        private void CreateOfflineMedium(OfflineMediumCreator obj)
        {
            // Wait blocks the single CLI thread until the asynchronous medium creation ends, so
            // the process does not exit while it is running; a fault is raised here wrapped in an
            // AggregateException.
            _commandHandler.CreateOfflineMedium(obj).Wait();
        }

        /// <summary>
        /// UnInstall One Filtered AddOn by File-Name
        /// </summary>
        /// <param name="obj"></param>
        private void UnInstallAddOns(UnInstallAddOns obj)
        {
            _commandHandler.UnInstallAddOns(obj, SortTypeDto.Label);
        }

        /// <summary>
        /// Get Product Components Status
        /// </summary>
        /// <param name="obj"></param>
        private void GetProductComponentStatus(ProductComponentsStatus obj)
        {
            // For each installed version, prints a product line, then a components table and a
            // sets table; each table replaces _consoleTable, so they are written one after the
            // other.
            var installedVersions = _commandHandler.GetInstalledVersions();
            if (installedVersions.Count > 0)
            {
                foreach (var installedProduct in installedVersions)
                {
                    // Resources.Product is a format string filled with name, label and version in
                    // that order.
                    Console.WriteLine(string.Format(Resources.Product, installedProduct.Name, installedProduct.Label, installedProduct.Version));

                    DisplayComponentsList(installedProduct);

                    DisplaySetsList(installedProduct);
                }
            }

            else
            {
                // Reached only when no installed versions are returned; then no tables are
                // written.
                Console.WriteLine(Resources.NotFoundInstalledProducts);
            }
        }

        /// <summary>
        /// Display the components install list and their statuses
        /// </summary>
        /// <param name="installedProduct"></param>
        private void DisplayComponentsList(VersionInfoDto installedProduct)
        {
            // Keeps components with no local offer id, and offer-bound components only once their
            // offer code is unlocked; locked offer components are hidden.
            var installedProductEnumerable = installedProduct.Components.Where(x => string.IsNullOrEmpty(x.LocalOfferId) || x.IsLocalOfferCodeUnlocked);

            AddConsoleTableHeaders("Component Name", "Component Version", "Component Build", "Component Label", "Type", "InstallationStatus");

            foreach (var component in installedProductEnumerable)
            {
                // The type column checks external first, then add-on, so a component flagged as
                // both is shown as "External Component"; anything else is "Product".
                AddValuesToConsoleRow(component.Name, component.Version, component.Build, component.Label, component.IsExternalComponent ? "External Component" : component.IsAddOn ? "AddOn/Patch" : "Product", component.IsInstalled);
            }

            WriteToConsole();
        }

        /// <summary>
        /// Display the sets
        /// </summary>
        /// <param name="installedProduct"></param>
        private void DisplaySetsList(VersionInfoDto installedProduct)
        {
            Console.WriteLine(Environment.NewLine + Resources.ProductSetsStatus);

            AddConsoleTableHeaders("SetName", "InstallationStatus");

            // Uses the overload that takes the installed VersionInfoDto, so only the sets of this
            // product are listed; the result is enumerated without a null check.
            var setsList = _commandHandler.GetAvailableSets(installedProduct);
            foreach (var set in setsList)
            {
                AddValuesToConsoleRow(set.Name, set.InstallationStatus);
            }

            WriteToConsole();
        }

        /// <summary>
        /// GetAvailableVersions of the products
        /// </summary>
        /// <param name="obj"></param>
        private void GetAvailableVersions(AvailableVersions obj)
        {
            // Versions are fetched before anything is printed; a null or empty list still prints
            // the title and a header-only table.
            var versions = _commandHandler.GetVersions(obj);

            Console.WriteLine(Environment.NewLine + Resources.AvailbleVersions + Environment.NewLine);
            AddConsoleTableHeaders("Product Name", "Product Version", "Product Build", "IsInstalled");

            if (versions != null && versions.Count > 0)
            {
                foreach (var version in versions)
                {
                    AddValuesToConsoleRow(version.Name, version.Version, version.Build, version.IsInstalled);
                }
            }

            WriteToConsole();
        }

        /// <summary>
        /// GetAvailableProducts
        /// </summary>
        /// <param name="obj"></param>
        private void GetAvailableProducts(AvailableProducts obj)
        {
            Console.WriteLine(Environment.NewLine + Resources.AvailableProducts + Environment.NewLine);

            AddConsoleTableHeaders("ProductName", "ProductId");
            // A null or empty product list leaves only the header row in the table.
            var products = _commandHandler.GetProducts(obj);
            if (products != null && products.Count > 0)
            {
                foreach (var product in products)
                {
                    AddValuesToConsoleRow(product.Name, product.Id);
                }
            }

            WriteToConsole();
        }

        /// <summary>
        /// Write To Console
        /// </summary>
        private void WriteToConsole()
        {
            // Minimal format prints the columns without border lines; AddConsoleTableHeaders must
            // have run first or _consoleTable is null.
            _consoleTable.Write(ConsoleTables.Format.Minimal);
        }

        /// <summary>
        /// Add Console Table Headers
        /// </summary>
        /// <param name="headers"></param>
        private void AddConsoleTableHeaders(params string[] headers)
        {
            // Starts a new table instead of clearing the old one, which is how each listing gets
            // its own columns.
            _consoleTable = new ConsoleTable(headers);
        }

        /// <summary>
        /// Add Values To Console Table
        /// </summary>
        /// <param name="values"></param>
        private void AddValuesToConsoleRow(params object[] values)
        {
            // The number of values should match the current headers; each call appends exactly one
            // row.
            _consoleTable.AddRow(values);
        }

        /// <summary>
        /// Installed Products
        /// </summary>
        /// <param name="obj"></param>
        private void GetInstalledProducts(InstalledProducts obj)
        {
            // Enumerated without a null check; an empty result prints the title and headers only.
            var installedPackages = _commandHandler.GetInstalledVersions();

            Console.WriteLine(Environment.NewLine + Resources.InstalledProducts + Environment.NewLine);
            AddConsoleTableHeaders("Product Name", "Product Id", "Product Version", "Product Build");

            foreach (var package in installedPackages)
            {
                AddValuesToConsoleRow(package.Name, package.Id, package.Version, package.Build);
            }
            WriteToConsole();
        }

        /// <summary>
        /// GetMeiVersion
        /// </summary>
        /// <param name="opts"></param>
        private void GetMeiVersion(MeiVersion opts)
        {
            // Static facade call, not routed through the command handler; null and empty both mean
            // the installer was not found.
            var meiVersion = Facade.GetMeiVersion();

            Console.WriteLine(string.IsNullOrEmpty(meiVersion)
                ? Resources.NotFoundMachineExpertInstaller
                : string.Format(Resources.MEIVersionNumber, meiVersion));
        }

        /// <summary>
        /// Operate the CDSPackage
        /// </summary>
        /// <param name="args"></param>
        private void CDSPackageActionParser(IEnumerable<string> args) =>
            Parser.Default.ParseArguments<ImportCDSPackage, RemoveCDSPackage, AvailableCDSPackages, InstallCDSPackage, UnInstallCDSPackage, ImportAndInstallCDSPackage>(args)
                .WithParsed<ImportCDSPackage>(ImportCDSPackage)
                .WithParsed<RemoveCDSPackage>(RemoveCDSPackage)
                .WithParsed<AvailableCDSPackages>(GetAvailableCDSPackages)
                .WithParsed<InstallCDSPackage>(InstallCDSPackage)
                .WithParsed<UnInstallCDSPackage>(UnInstallCDSPackage)
                .WithParsed<ImportAndInstallCDSPackage>(ImportAndInstallCDSPackage)
                .WithNotParsed(HandleParseError);


        /// <summary>
        /// Import CDSPackage
        /// </summary>
        /// <param name="obj"></param>
        private void ImportCDSPackage(ImportCDSPackage obj)
        {
            _commandHandler.ImportCDSPackage(obj);
        }

        /// <summary>
        /// Remove CDSPackage
        /// </summary>
        /// <param name="obj"></param>
        private void RemoveCDSPackage(RemoveCDSPackage obj)
        {
            _commandHandler.RemoveCDSPackage(obj);
        }

        /// <summary>
        ///GetAvailableCDSPackages
        /// </summary>
        /// <param name="obj"></param>
        private void GetAvailableCDSPackages(AvailableCDSPackages obj)
        {
            Console.WriteLine(Environment.NewLine + Resources.AvailableCDSPackages + Environment.NewLine);

            AddConsoleTableHeaders("CDSPackage", "Version", "Vendor", "Label");
            var cdsPackagesInfo = _commandHandler.GetAvailableCDSPackages(obj);

            if (cdsPackagesInfo.Count > 0)
            {
                foreach (var cdsPackage in cdsPackagesInfo)
                {
                    // Name, version and vendor come from the package manifest's General section,
                    // while the label comes from the package itself.
                    AddValuesToConsoleRow(cdsPackage.Manifest.General.NameNeutral, cdsPackage.Manifest.General.Version, cdsPackage.Manifest.General.VendorNeutral, cdsPackage.PackageLabel);
                }
            }

            WriteToConsole();
        }

        /// <summary>
        /// Install CDSPackage
        /// </summary>
        /// <param name="obj"></param>
        private void InstallCDSPackage(InstallCDSPackage obj)
        {
            _commandHandler.InstallCDSPackage(obj);
        }

        /// <summary>
        /// UnInstall CDSPackage
        /// </summary>
        /// <param name="obj"></param>
        private void UnInstallCDSPackage(UnInstallCDSPackage obj)
        {
            _commandHandler.UnInstallCDSPackage(obj);
        }

        /// <summary>
        /// Import and install CDSPackage
        /// </summary>
        /// <param name="obj">import and install CDSPackage</param>
        private void ImportAndInstallCDSPackage(ImportAndInstallCDSPackage obj)
        {
            _commandHandler.ImportAndInstallCDSPackage(obj);
        }

        /// <summary>
        /// Collect Log Files
        /// </summary>
        /// <param name="obj"></param>
        private void CollectLogFiles(CollectLogFiles obj)
        {
            _commandHandler.CollectLogFiles(obj);
        }

        /// <summary>
        /// PrintPassedOptions
        /// </summary>
        /// <param name="opts"></param>
        private void PrintPassedOptions(Helper opts)
        {
            // Relies on the Helper type's string form to show the passed options.
            Console.WriteLine(Resources.PassedOptions + opts);
        }

        /// <summary>
        /// HandleParseError
        /// </summary>
        /// <param name="errs"></param>
        private void HandleParseError(IEnumerable<Error> errs)
        {
            // By the time this runs, Parser.Default has already printed the errors or help; this
            // only decides whether to end the process with -1.
            if (_exitOnParseError)
            {
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Determine whether the user is an Administrator 
        /// </summary>
        /// <returns></returns>
        public static bool IsAdmin()
        {
            // Checks the current Windows token for the built-in Administrators role; under UAC a
            // non-elevated process returns false even for an administrator account.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
