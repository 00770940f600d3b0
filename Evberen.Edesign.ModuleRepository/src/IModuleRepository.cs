using System;
using System.Collections.Generic;
using Evberen.Edesign.ModuleRepository;
using Evberen.Edesign.ModuleRepository.ModuleDescription;
using Evberen.Edesign.RuleInterfaces;

namespace Evberen.Edesign.ModuleRepository
{
    /// <summary>
    /// Kommunikationsstelle zwischen dem Modul RuleEngine und dem Modul ModuleRepository
    /// </summary>
    public interface IModuleRepository
    {
        /// <summary>
        /// Erzeugt eine eindeutige Moduln-Id über Title,
        /// Version und Vendor
        /// </summary>
        /// <param name="title">Titel des Moduls</param>
        /// <param name="version">Version des Moduls</param>
        /// <param name="vendor">Modul-Vendor</param>
        /// <returns>Id des Moduls</returns>
        IModuleIdentification CreateModuleIdentification(string title, Version version, string vendor);

        /// <summary>
        /// Liftert die Id`s aller Module
        /// </summary>
        /// <returns>Alle Id`s</returns>
        IModuleIdentification[] GetAllModules();

        /// <summary>
        /// Liefert ein Modul im Format CsvModuleRead()
        /// </summary>
        /// <param name="moduleIdentification">Id des Moduls</param>
        /// <returns><see cref="Edesign.ModuleRepository.ModuleDescription.IModuleDescription"/></returns>
        IModuleDescription GetModule(IModuleIdentification moduleIdentification);

        /// <summary>
        /// Erstellt eine Instanz des Typen T aus der Erweiterungsbibliothek mit der gegebenen Id
        /// </summary>
        /// <typeparam name="T">Typ der zu erstellenden Instanz</typeparam>
        /// <param name="moduleIdentification">Id der Erweiterungsbibliothek</param>
        /// <returns>Erstellte Instanz des Typs</returns>
        IEnumerable<T> CreateInstances<T>(IModuleIdentification moduleIdentification);
		
        /// <summary>
        /// Liftert die Identifikation aller Infrastrukturen
        /// </summary>
        /// <returns>Array of IModuleIdentification</returns>
        IModuleIdentification[] GetAllInfrastructures();

        /// <summary>
        /// Ermittelt die Beschreibung eines Infrastrukturmoduls
        /// </summary>
        /// <param name="moduleIdentification">Id der Beschreibung</param>
        /// <returns>Beschreibung des Moduls</returns>
        IInfrastructureDescription GetInfrastructure(IModuleIdentification moduleIdentification);
    }
}
