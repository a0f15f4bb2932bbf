// The functions the views, charts, dashboard and formula editor call through IJSRuntime (Tachyon.Views,
// tachyonCharts, tachyonDashboardDrag, Tachyon.Formulas).
(() => {
    window.Tachyon = window.Tachyon || {};
    const cellAt = (x, y) => document.elementFromPoint(x, y)?.closest("[data-entity-id]");

    window.Tachyon.Views = {
        // The entity id of the entry row under the point inside the container, or null.
        findEntry(container, x, y) {
            const cell = cellAt(x, y);
            return cell && (!container || container.contains(cell)) ? cell.dataset.entityId : null;
        },
        // The column id of the cell under the point, or null.
        findColumn(container, x, y) {
            const cell = cellAt(x, y);
            return cell && (!container || container.contains(cell)) ? cell.dataset.columnId : null;
        },
        // Whether the point is over an input, a text area or editable content, which keep the browser's own menu.
        isEditableAt(x, y) {
            const element = document.elementFromPoint(x, y);
            return !!element && (element.tagName === "INPUT" || element.tagName === "TEXTAREA" || element.isContentEditable);
        },
        // Column headers can be dragged onto another header; the control moves the column there (MoveColumnAsync).
        registerColumnHeaderDragging(reference) {
            let from = null;
            const headers = () => [...document.querySelectorAll(".view-perspective th.column-header")];
            const header = event => event.target.closest?.(".view-perspective th.column-header");
            document.addEventListener("dragstart", event => { const th = header(event); from = th ? headers().indexOf(th) : null; });
            document.addEventListener("dragover", event => { if (from !== null && header(event)) event.preventDefault(); });
            document.addEventListener("drop", event => {
                const th = header(event);
                if (from === null || !th)
                    return;
                event.preventDefault();
                const to = headers().indexOf(th);
                if (to >= 0 && to !== from)
                    reference.invokeMethodAsync("MoveColumnAsync", from, to);
                from = null;
            });
        },
        // Copy (with headers, or without them with Shift), Delete, Enter to edit and select all, while no input has the focus.
        registerShortcuts(reference) {
            document.addEventListener("keydown", event => {
                const target = event.target;
                if (target && (target.tagName === "INPUT" || target.tagName === "TEXTAREA" || target.isContentEditable))
                    return;
                const call = name => reference.invokeMethodAsync(name).catch(() => { });
                const command = event.metaKey || event.ctrlKey;
                if (command && event.key.toLowerCase() === "c")
                    reference.invokeMethodAsync("CopyShortcutAsync", !event.shiftKey);
                else if (command && event.key.toLowerCase() === "a" && document.querySelector(".view-perspective")) {
                    event.preventDefault();
                    call("SelectAllAsync");
                }
                else if (event.key === "Delete" || (command && event.key === "Backspace"))
                    call("DeleteSelectedShortcutAsync");
                else if (event.key === "Enter")
                    call("EditSelectedShortcutAsync");
            });
        }
    };

    window.Tachyon.Formulas = {
        // Registers the formula language with Monaco once for the page: calls, traits ([Name]), parameters (@[Name]),
        // strings and numbers are coloured. True only the first time, so the completion provider is registered once.
        registerLanguage(id) {
            if (!window.monaco || monaco.languages.getLanguages().some(language => language.id === id))
                return false;
            monaco.languages.register({ id });
            monaco.languages.setMonarchTokensProvider(id, {
                tokenizer: {
                    root: [
                        [/@?\[[^\]]*\]/, "variable"],
                        [/"([^"\\]|\\.)*"/, "string"],
                        [/\d[\d.:\-T+\/]*/, "number"],
                        [/[A-Za-z_][\w]*(?=\s*\()/, "keyword"],
                        [/[A-Za-z_][\w]*/, "type"],
                        [/[{}()#,]/, "delimiter"]
                    ]
                }
            });
            return true;
        }
    };
})();
