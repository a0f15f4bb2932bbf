// The functions the UI's components call through IJSRuntime (first screen: backdrops, busy dialogs, preset choices).
(() => {
    // GrindstoneSparking: an animation of the backdrop element with the given class. No art ships with the app, so the
    // element stays a blank placeholder and the animation only fades it in and out.
    window.animationJSFuncs = {
        makeAnimation(className) {
            const element = document.getElementsByClassName(className)[0];
            if (!element)
                return { animation: null };
            const animation = element.animate([{ opacity: 0.6 }, { opacity: 1 }, { opacity: 0.6 }], { duration: 4000, iterations: Infinity });
            animation.pause();
            return { animation };
        },
        startAnimation(handle) { handle?.animation?.play(); },
        endAnimation(handle) { handle?.animation?.finish?.call(handle.animation); },
        destroyAnimation(handle) { handle?.animation?.cancel(); }
    };

    // BusyDialog: the "please wait" animation. Its path names a light or dark variant ({scheme}); no animation art ships,
    // so the element gets a plain spinner instead.
    window.loadLottie = (path, className) => {
        const scheme = window.matchMedia?.("(prefers-color-scheme: dark)").matches ? "dark" : "light";
        const element = document.getElementsByClassName(className)[0];
        const spinner = document.createElement("div");
        spinner.className = "busy-spinner";
        spinner.dataset.animation = path.replace("{scheme}", scheme);
        element?.appendChild(spinner);
        return { element, spinner };
    };
    window.destroyLottie = handle => handle?.spinner?.remove();

    window.Tachyon = window.Tachyon || {};
    // PresetChoices: a details element scrolls into view when it is opened.
    window.Tachyon.hookDetailsContainer = element => {
        if (!element || element.dataset.tachyonHooked)
            return;
        element.dataset.tachyonHooked = "true";
        element.addEventListener("toggle", () => {
            if (element.open)
                element.scrollIntoView({ behavior: "smooth", block: "nearest" });
        });
    };
    window.Tachyon.scrollIntoView = (element, behavior, block) => element?.scrollIntoView({ behavior, block });

    // Home: its global shortcuts, Ctrl+N (⌘N on a Mac) to create in the selected view and Ctrl+K (⌘K) to switch what is
    // timed; Home's [JSInvokable] CreateShortcutAsync and SwitchShortcutAsync act on them.
    window.Tachyon.registerHomeShortcuts = reference => {
        const methods = { n: "CreateShortcutAsync", k: "SwitchShortcutAsync" };
        document.addEventListener("keydown", e => {
            const method = (e.ctrlKey || e.metaKey) && !e.altKey && !e.shiftKey ? methods[e.key.toLowerCase()] : undefined;
            if (!method)
                return;
            e.preventDefault();
            reference.invokeMethodAsync(method).catch(error => console.warn(`${method}: ${error}`));
        });
    };
})();
