/* Stand-in for the SafeArray functions of oleaut32.dll that Elrevia.Vcl.ActiveX.Unit imports (data packets travel
   as one-dimensional byte safe arrays). The array has the SAFEARRAY layout: cDims, fFeatures, cbElements, cLocks,
   pvData, then one SAFEARRAYBOUND (cElements, lLbound) per dimension. As ActiveX.Unit passes rgsabound, each
   dimension is read as one int (its element count); the lower bound is 0. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
#define S_OK 0
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define E_UNEXPECTED ((HRESULT)0x8000FFFF)
#define DISP_E_BADINDEX ((HRESULT)0x8002000B)
#define DISP_E_ARRAYISLOCKED ((HRESULT)0x8002000D)

typedef struct { uint32_t cElements; int32_t lLbound; } SAFEARRAYBOUND;
typedef struct {
	uint16_t cDims, fFeatures;
	uint32_t cbElements, cLocks;
	void *pvData;
	SAFEARRAYBOUND rgsabound[1];
} SAFEARRAY;

/* element size by VARTYPE: the integer, real, currency and date types; other types are not made here */
static uint32_t elsize(uint16_t vt) {
	switch (vt) {
	case 16: case 17: return 1;                  /* VT_I1, VT_UI1 */
	case 2: case 11: case 18: return 2;          /* VT_I2, VT_BOOL, VT_UI2 */
	case 3: case 4: case 19: case 22: case 23: return 4;
	case 5: case 6: case 7: case 20: case 21: return 8;
	default: return 0;
	}
}

SAFEARRAY *SafeArrayCreate(uint16_t vt, int32_t cDims, const int32_t *rgsabound) {
	uint32_t es = elsize(vt), n = 1;
	SAFEARRAY *psa;
	int i;
	if (es == 0 || cDims < 1 || !rgsabound) return NULL;
	for (i = 0; i < cDims; i++) { if (rgsabound[i] < 0) return NULL; n *= (uint32_t)rgsabound[i]; }
	psa = calloc(1, sizeof(SAFEARRAY) + (cDims - 1) * sizeof(SAFEARRAYBOUND));
	if (!psa) return NULL;
	psa->cDims = (uint16_t)cDims;
	psa->fFeatures = 0x80;                       /* FADF_HAVEVARTYPE */
	psa->cbElements = es;
	/* the last dimension varies fastest, so the bounds are stored in reverse as in the native layout */
	for (i = 0; i < cDims; i++) { psa->rgsabound[cDims - 1 - i].cElements = (uint32_t)rgsabound[i]; psa->rgsabound[cDims - 1 - i].lLbound = 0; }
	psa->pvData = calloc(n ? n : 1, es);
	if (!psa->pvData) { free(psa); return NULL; }
	return psa;
}

HRESULT SafeArrayDestroy(SAFEARRAY *psa) {
	if (!psa) return S_OK;
	if (psa->cLocks) return DISP_E_ARRAYISLOCKED;
	free(psa->pvData);
	free(psa);
	return S_OK;
}

HRESULT SafeArrayGetUBound(SAFEARRAY *psa, uint32_t nDim, int32_t *plUbound) {
	SAFEARRAYBOUND *b;
	if (!psa || !plUbound) return E_INVALIDARG;
	if (nDim < 1 || nDim > psa->cDims) return DISP_E_BADINDEX;
	b = &psa->rgsabound[psa->cDims - nDim];
	*plUbound = b->lLbound + (int32_t)b->cElements - 1;
	return S_OK;
}

HRESULT SafeArrayAccessData(SAFEARRAY *psa, void **ppvData) {
	if (!psa || !ppvData) return E_INVALIDARG;
	psa->cLocks++;
	*ppvData = psa->pvData;
	return S_OK;
}

HRESULT SafeArrayUnaccessData(SAFEARRAY *psa) {
	if (!psa) return E_INVALIDARG;
	if (psa->cLocks == 0) return E_UNEXPECTED;
	psa->cLocks--;
	return S_OK;
}
