// Namespaces the components and their code-behinds use without naming them.
global using System.Diagnostics;
global using Microsoft.AspNetCore.Components;
global using Epiforge.Extensions.Blazor;
global using Tachyon.Client.Components.Dialogs;
global using Tachyon.Client.Internals;
