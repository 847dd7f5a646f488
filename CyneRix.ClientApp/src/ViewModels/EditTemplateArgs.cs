/*
 * Carries import or export options and a callback receiving the updated template.
 */
using CyneRix.Core.Models;
using System;

namespace CyneRix.ClientApp.ViewModels;

public record EditTemplateArgs(bool IsExport, string FilePath, AppCatalogTemplate AppCatalogTemplate,
    Action<AppCatalogTemplate> OnUpdated);
