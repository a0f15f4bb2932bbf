using Epiforge.Extensions.Components;
namespace Tachyon.Services.Folios.Editors;

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autofac;
using Dynamo;
using Tachyon.Data;
using Tachyon.Services.Editors;

/// <summary>Folio-backed <see cref="IStatusesEditorStatus" /> of a <see cref="FolioStatusesEditor" /></summary>
public class FolioStatusesEditorStatus : SyncDisposable, IStatusesEditorStatus
{
    /// <summary>
    /// Null is a distinct state from false, and the public property keeps that nullable shape.
    /// </summary>
    bool? currentIsAlertingByDefault;

    string? currentName;

    readonly FolioStatusesEditor editor;

    bool isAlertingByDefault;

    bool isChanged;

    bool isConflicted;

    bool isDeleted;

    /// <summary>
    /// Kept separate from isDeleted so that a local delete and a deletion made elsewhere can be
    /// told apart.
    /// </summary>
    bool isDeletedElsewhere;

    bool isValid;

    string? name;

    /// <summary>
    /// Has only a getter, so the value set in the constructor stays fixed while Name and
    /// IsAlertingByDefault are edited.
    /// </summary>
    internal bool BaselineIsAlertingByDefault { get; }

    /// <summary>
    /// Non-nullable, unlike the nullable name field, so the constructor must supply a value.
    /// </summary>
    internal string BaselineName { get; }

    /// <inheritdoc />
    public bool? CurrentIsAlertingByDefault { get; internal set; }

    /// <inheritdoc />
    public string CurrentName { get; internal set; }

    /// <inheritdoc />
    public IStatusesEditor Editor { get; }

    internal FolioStatusesEditorValue FolioFormula { get; }

    internal FolioStatusesEditorValue FolioVisibility { get; }

    /// <inheritdoc />
    public IEditorFormula Formula { get; }

    /// <inheritdoc />
    public Guid Id { get; }

    /// <inheritdoc />
    public bool IsAlertingByDefault { get; set; }

    /// <inheritdoc />
    public bool IsChanged { get; internal set; } = false;

    /// <inheritdoc />
    public bool IsConflicted { get; internal set; } = false;

    /// <inheritdoc />
    public bool IsCreated { get; }

    /// <inheritdoc />
    public bool IsDeleted { get; internal set; } = false;

    /// <inheritdoc />
    public bool IsDeletedElsewhere { get; internal set; } = false;

    /// <inheritdoc />
    public bool IsValid { get; internal set; } = false;

    /// <inheritdoc />
    public string Name { get; set; }

    /// <summary>
    /// Internal, so the editor can set it without exposing it through IStatusesEditorStatus.
    /// </summary>
    internal string ProposedName { get; set; }

    /// <inheritdoc />
    public IEditorFormula Visibility { get; }
}
