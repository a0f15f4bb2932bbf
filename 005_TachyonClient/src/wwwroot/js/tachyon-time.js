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
            const handler = event => {
                if (event.target?.closest?.("input, textarea"))
                    return;
                if (event.key >= "1" && event.key <= "4")
                    reference.invokeMethodAsync("ChooseByNumberAsync", Number(event.key));
                else if (event.key === "ArrowDown" || event.key === "ArrowRight")
                    reference.invokeMethodAsync("MoveChoiceAsync", 1);
                else if (event.key === "ArrowUp" || event.key === "ArrowLeft")
                    reference.invokeMethodAsync("MoveChoiceAsync", -1);
                else if (event.key === "Enter")
                    reference.invokeMethodAsync("CommitAsync");
                else if (event.key === "Escape")
                    reference.invokeMethodAsync("DecideLaterAsync");
                else
                    return;
                event.preventDefault();
            };
            document.addEventListener("keydown", handler);
            return { dispose() { document.removeEventListener("keydown", handler); } };
        }
    };
})();
