// What the browser host's platform services call in the tab.
window.tachyonHost = {
    setTitle(title) { document.title = title ? `${title} - Tachyon` : "Tachyon"; },
    async uploadFile(input, url) {
        const response = await fetch(url, { method: "POST", body: input.files[0] });
        if (!response.ok)
            throw new Error(`The upload failed (${response.status}).`);
    },
    async downloadFileFromStream(fileName, streamReference) {
        const blob = new Blob([await streamReference.arrayBuffer()]);
        const url = URL.createObjectURL(blob);
        const anchor = document.createElement("a");
        anchor.href = url;
        anchor.download = fileName ?? "";
        anchor.click();
        anchor.remove();
        URL.revokeObjectURL(url);
    }
};
