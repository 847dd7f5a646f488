/*
 * Holds a catalog import's file path, catalog info and a callback that may receive null.
 */
using CyneRix.Core.Models;
using System.Windows;

namespace CyneRix.ClientApp.ViewModels;

public record ImportArgs(string FilePath, AppCatalogInfo AppCatalogInfo, Action<AppCatalogTemplate?> OnImported);
