// The functions the timing, entity, timeframe and welcome-back components call through IJSRuntime.
(() => {
    // TimingControl: the timing's elements (found by their class) pulse once a second, in step with the seconds timed
    // since the timing resumed. The returned animation group answers cancel() and finish().
    window.meerkat = {
        animateOpacity(className, currentMilestone, sessionDuration) {
            const elements = [...document.getElementsByClassName(className)];
            const since = currentMilestone ? Date.parse(currentMilestone) : Date.now();
            const animations = elements.map(element => {
                const animation = element.animate([{ opacity: 1 }, { opacity: 0.55 }, { opacity: 1 }], { duration: 1000, iterations: Infinity });
                animation.currentTime = (Date.now() - since) % 1000;
                return animation;
            });
            return {
                cancel() { animations.forEach(animation => animation.cancel()); },
                finish() { animations.forEach(animation => animation.cancel()); }
            };
        }
    };

    window.tachyon = window.tachyon || {};
    // TimingSwitchPicker: the selected choice scrolls into view within its list.
    window.tachyon.scrollToCaptionInRowGroupContainer = container =>
        container?.querySelector(".selected")?.scrollIntoView({ block: "nearest" });

    // EntityEditorFieldControl: the first input within the field's container takes the focus.
    window.tachyon.sharedRuntime = {
        focusElement(element) {
            const input = element?.querySelector("input, textarea, [tabindex]") ?? element;
            input?.focus();
        }
    };

    // WelcomeBackDialog: digits choose, arrows move, Enter commits and Escape decides later.
    window.tachyon.welcomeBackDialog = {
        trackKeys(reference) {
            if (this.handler)
                document.removeEventListener("keydown", this.handler);
            const invoke = (method, ...args) => reference.invokeMethodAsync(method, ...args).catch(() => document.removeEventListener("keydown", handler));
            const handler = this.handler = event => {
                if (event.target?.closest?.("input, textarea"))
                    return;
                if (event.key >= "1" && event.key <= "4")
                    invoke("ChooseByNumberAsync", Number(event.key));
                else if (event.key === "ArrowDown" || event.key === "ArrowRight")
                    invoke("MoveChoiceAsync", 1);
                else if (event.key === "ArrowUp" || event.key === "ArrowLeft")
                    invoke("MoveChoiceAsync", -1);
                else if (event.key === "Enter")
                    invoke("CommitAsync");
                else if (event.key === "Escape")
                    invoke("DecideLaterAsync");
                else
                    return;
                event.preventDefault();
            };
            document.addEventListener("keydown", handler);
        }
    };

    // TimeframeBar: draws the time slices of a timeframe (start and end in Unix milliseconds, within the scale's start and
    // end) as colored blocks. Clicking a block selects it; dragging its edges moves its start or end; dragging across
    // the bar paints a new time slice with the brush; Delete or Backspace removes the selected one.
    window.timeframeBar = {
        render(element, baseline, slices, reference, length, colors, scale, orientation, selectedId) {
            if (!element)
                return;
            element.replaceChildren();
            element.style.position = "relative";
            element.tabIndex = 0;
            const span = Math.max(1, scale.end - scale.start);
            const toTime = x => Math.round(scale.start + Math.min(1, Math.max(0, x / element.clientWidth)) * span / 60000) * 60000;
            const pointerX = event => event.clientX - element.getBoundingClientRect().left;
            for (const slice of slices) {
                const block = document.createElement("div");
                block.className = `timeframe-slice-block ${slice.role}${slice.id === selectedId ? " selected" : ""}`;
                block.dataset.id = slice.id;
                Object.assign(block.style, {
                    position: "absolute", top: "4px", bottom: "4px", borderRadius: "3px", cursor: "pointer",
                    left: `${(slice.start - scale.start) / span * 100}%`, width: `${(slice.end - slice.start) / span * 100}%`,
                    background: colors[slice.colorIndex % colors.length],
                    outline: slice.id === selectedId ? "2px solid currentColor" : "none"
                });
                for (const edge of ["start", "end"]) {
                    const handle = document.createElement("div");
                    handle.className = `timeframe-slice-${edge}`;
                    Object.assign(handle.style, { position: "absolute", top: 0, bottom: 0, width: "6px", cursor: "ew-resize", [edge === "start" ? "left" : "right"]: "-3px" });
                    handle.addEventListener("pointerdown", event => {
                        event.stopPropagation();
                        handle.setPointerCapture(event.pointerId);
                        const move = e => {
                            const left = (toTime(pointerX(e)) - scale.start) / span * 100;
                            if (edge === "start")
                                block.style.width = `${parseFloat(block.style.left) + parseFloat(block.style.width) - left}%`, block.style.left = `${left}%`;
                            else
                                block.style.width = `${left - parseFloat(block.style.left)}%`;
                        };
                        handle.addEventListener("pointermove", move);
                        handle.addEventListener("pointerup", e => {
                            handle.removeEventListener("pointermove", move);
                            const time = toTime(pointerX(e));
                            reference.invokeMethodAsync("MoveAsync", slice.id, edge === "start" ? time : slice.start, edge === "end" ? time : slice.end);
                        }, { once: true });
                    });
                    block.appendChild(handle);
                }
                block.addEventListener("pointerdown", event => event.stopPropagation());
                block.addEventListener("click", event => {
                    event.stopPropagation();
                    reference.invokeMethodAsync("SelectAsync", slice.id);
                });
                block.addEventListener("dblclick", event => {
                    event.stopPropagation();
                    reference.invokeMethodAsync("RecolorAsync", slice.id);
                });
                element.appendChild(block);
            }
            element.onpointerdown = event => {
                const from = toTime(pointerX(event));
                element.setPointerCapture(event.pointerId);
                element.onpointerup = e => {
                    element.onpointerup = null;
                    const to = toTime(pointerX(e));
                    if (to !== from)
                        reference.invokeMethodAsync("PaintAsync", Math.min(from, to), Math.max(from, to));
                    else
                        reference.invokeMethodAsync("SelectAsync", null);
                };
            };
            element.onkeydown = event => {
                if ((event.key === "Delete" || event.key === "Backspace") && selectedId)
                    reference.invokeMethodAsync("RemoveAsync", selectedId);
            };
        }
    };
})();
