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

// Charts drawn plainly as SVG: bars or columns (side by side or stacked), lines and areas, a radar, pies and
// doughnuts, or a table; domain is { labels: [...], series: [{ name, values: [...] }] }.
(() => {
    const ns = "http://www.w3.org/2000/svg";
    const palette = ["#4e79a7", "#f28e2b", "#e15759", "#76b7b2", "#59a14f", "#edc948", "#b07aa1", "#ff9da7"];
    const svgElement = (name, attributes, text) => {
        const element = document.createElementNS(ns, name);
        for (const [key, value] of Object.entries(attributes))
            element.setAttribute(key, value);
        if (text !== undefined)
            element.textContent = text;
        return element;
    };
    const charts = new Map();

    function drawTable(element, domain) {
        const table = document.createElement("table");
        table.className = "chart-table";
        const head = table.createTHead().insertRow();
        for (const text of ["", ...domain.series.map(series => series.name)])
            head.insertCell().textContent = text;
        domain.labels.forEach((label, index) => {
            const row = table.insertRow();
            row.insertCell().textContent = label;
            for (const series of domain.series)
                row.insertCell().textContent = series.values[index] ?? "";
        });
        element.appendChild(table);
    }

    function drawPie(svg, domain, width, height, hole) {
        const values = domain.labels.map((_, index) => domain.series.reduce((sum, series) => sum + Math.max(0, series.values[index] ?? 0), 0));
        const total = values.reduce((sum, value) => sum + value, 0) || 1;
        const radius = Math.min(width, height) / 2 - 20, cx = width / 2, cy = height / 2;
        let angle = -Math.PI / 2;
        values.forEach((value, index) => {
            const sweep = value / total * Math.PI * 2, end = angle + sweep;
            const point = a => `${cx + radius * Math.cos(a)},${cy + radius * Math.sin(a)}`;
            const path = sweep >= Math.PI * 2 - 1e-9
                ? svgElement("circle", { cx, cy, r: radius, fill: palette[index % palette.length] })
                : svgElement("path", { d: `M${cx},${cy} L${point(angle)} A${radius},${radius} 0 ${sweep > Math.PI ? 1 : 0} 1 ${point(end)} Z`, fill: palette[index % palette.length] });
            path.appendChild(svgElement("title", {}, `${domain.labels[index]}: ${value}`));
            svg.appendChild(path);
            angle = end;
        });
        if (hole)
            svg.appendChild(svgElement("circle", { cx, cy, r: radius / 2, fill: "#fff" }));
    }

    function drawRadar(svg, domain, width, height) {
        const radius = Math.min(width, height) / 2 - 30, cx = width / 2, cy = height / 2, count = domain.labels.length || 1;
        const maximum = Math.max(1e-9, ...domain.series.flatMap(series => series.values.map(value => value ?? 0)));
        const at = (index, fraction) => [cx + radius * fraction * Math.cos(index / count * Math.PI * 2 - Math.PI / 2), cy + radius * fraction * Math.sin(index / count * Math.PI * 2 - Math.PI / 2)];
        domain.labels.forEach((label, index) => {
            const [x, y] = at(index, 1);
            svg.appendChild(svgElement("line", { x1: cx, y1: cy, x2: x, y2: y, stroke: "#ccc" }));
            svg.appendChild(svgElement("text", { x, y, "font-size": 11, "text-anchor": "middle" }, label));
        });
        domain.series.forEach((series, seriesIndex) =>
            svg.appendChild(svgElement("polygon", { points: series.values.map((value, index) => at(index, (value ?? 0) / maximum).join(",")).join(" "), fill: palette[seriesIndex % palette.length], "fill-opacity": 0.3, stroke: palette[seriesIndex % palette.length] })));
    }

    function drawAxes(svg, domain, kind, stacked, width, height) {
        const horizontal = kind === "Bar", left = horizontal ? 110 : 50, bottom = 40, top = 10, right = 10;
        const plotWidth = width - left - right, plotHeight = height - top - bottom;
        const count = Math.max(1, domain.labels.length);
        const totals = domain.labels.map((_, index) => domain.series.reduce((sum, series) => sum + (series.values[index] ?? 0), 0));
        const maximum = Math.max(1e-9, ...(stacked ? totals : domain.series.flatMap(series => series.values.map(value => value ?? 0))));
        const length = value => value / maximum * (horizontal ? plotWidth : plotHeight);
        const band = (horizontal ? plotHeight : plotWidth) / count;
        svg.appendChild(svgElement("line", { x1: left, y1: top, x2: left, y2: top + plotHeight, stroke: "#888" }));
        svg.appendChild(svgElement("line", { x1: left, y1: top + plotHeight, x2: left + plotWidth, y2: top + plotHeight, stroke: "#888" }));
        svg.appendChild(svgElement("text", { x: left - 4, y: top + 10, "font-size": 10, "text-anchor": "end" }, horizontal ? "" : String(+maximum.toPrecision(3))));
        domain.labels.forEach((label, index) => {
            const middle = (horizontal ? top : left) + band * (index + 0.5);
            svg.appendChild(horizontal
                ? svgElement("text", { x: left - 4, y: middle + 4, "font-size": 11, "text-anchor": "end" }, label)
                : svgElement("text", { x: middle, y: top + plotHeight + 14, "font-size": 11, "text-anchor": "middle" }, label));
        });
        if (kind === "Line" || kind === "Area") {
            const sums = domain.labels.map(() => 0);
            domain.series.forEach((series, seriesIndex) => {
                const points = series.values.map((value, index) => {
                    const base = stacked ? sums[index] : 0;
                    sums[index] = base + (value ?? 0);
                    return [left + band * (index + 0.5), top + plotHeight - length(stacked ? sums[index] : value ?? 0)];
                });
                const color = palette[seriesIndex % palette.length];
                const line = points.map(point => point.join(",")).join(" ");
                svg.appendChild(kind === "Area"
                    ? svgElement("polygon", { points: `${left + band / 2},${top + plotHeight} ${line} ${left + band * (count - 0.5)},${top + plotHeight}`, fill: color, "fill-opacity": 0.35, stroke: color })
                    : svgElement("polyline", { points: line, fill: "none", stroke: color, "stroke-width": 2 }));
            });
            return;
        }
        const offsets = domain.labels.map(() => 0);
        const slot = stacked ? band * 0.7 : band * 0.8 / Math.max(1, domain.series.length);
        domain.series.forEach((series, seriesIndex) => series.values.forEach((value, index) => {
            const size = length(Math.max(0, value ?? 0));
            const start = (horizontal ? top : left) + band * index + band * 0.1 + (stacked ? band * 0.05 : slot * seriesIndex);
            const rect = horizontal
                ? svgElement("rect", { x: left + offsets[index], y: start, width: size, height: slot, fill: palette[seriesIndex % palette.length] })
                : svgElement("rect", { x: start, y: top + plotHeight - offsets[index] - size, width: slot, height: size, fill: palette[seriesIndex % palette.length] });
            rect.appendChild(svgElement("title", {}, `${series.name} · ${domain.labels[index]}: ${value ?? ""}`));
            svg.appendChild(rect);
            if (stacked)
                offsets[index] += size;
        }));
    }

    window.tachyonCharts = {
        render(chartId, element, domain, kind, stacked) {
            window.tachyonCharts.destroy(chartId);
            const holder = document.createElement("div");
            holder.className = "chart-drawing";
            element.appendChild(holder);
            charts.set(chartId, holder);
            if (kind === "Table") {
                drawTable(holder, domain);
                return;
            }
            const width = Math.max(200, element.clientWidth || 600), height = Math.max(160, element.clientHeight || 280);
            const svg = svgElement("svg", { width, height, viewBox: `0 0 ${width} ${height}`, class: `chart chart-${kind.toLowerCase()}` });
            if (kind === "Pie" || kind === "Doughnut" || kind === "Sunburst")
                drawPie(svg, domain, width, height, kind !== "Pie");
            else if (kind === "Radar")
                drawRadar(svg, domain, width, height);
            else
                drawAxes(svg, domain, kind, stacked, width, height);
            holder.appendChild(svg);
            if (domain.series.length > 1) {
                const legend = document.createElement("div");
                legend.className = "chart-legend";
                domain.series.forEach((series, index) => {
                    const item = document.createElement("span");
                    item.innerHTML = `<i style="background:${palette[index % palette.length]}"></i>`;
                    item.append(series.name);
                    legend.appendChild(item);
                });
                holder.appendChild(legend);
            }
        },
        destroy(chartId) {
            charts.get(chartId)?.remove();
            charts.delete(chartId);
        }
    };

    // Tiles in the grid can be dragged onto another tile; the dashboard moves the tile there (MoveTileAsync).
    window.tachyonDashboardDrag = {
        initialize(reference, grid) {
            let from = null;
            const tiles = () => [...grid.querySelectorAll(":scope > .dashboard-tile")];
            const tile = event => event.target.closest?.(".dashboard-tile");
            grid.addEventListener("dragstart", event => { const t = tile(event); from = t ? tiles().indexOf(t) : null; });
            grid.addEventListener("dragover", event => { if (from !== null && tile(event)) event.preventDefault(); });
            grid.addEventListener("drop", event => {
                const t = tile(event);
                if (from === null || !t)
                    return;
                event.preventDefault();
                const to = tiles().indexOf(t);
                if (to >= 0 && to !== from)
                    reference.invokeMethodAsync("MoveTileAsync", from, to);
                from = null;
            });
        }
    };
})();
