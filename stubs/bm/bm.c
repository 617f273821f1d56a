/* Stands in for the native library "bm" ([DllImport("bm")] in SaveManager, CoreUnitModel, GamePlayManager). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* The keys of the managed overloads beside the imports in CoreUnitModel.cs (K and T). */
#define MU_KEY 765
#define GU_KEY 889
/* _g_enc_dg and _g_dec_dg are each other's inverse: the damage is XORed with this mask. */
#define DG_MASK 0x5D3A9C17E2B4F60BLL
/* The key that SaveManager encrypts its save files with. */
static const char save_key[] = "bm-save-key";

/* Sums with the wrap-around of C# int arithmetic. */
static int sum(const int *v, int n)
{
	uint32_t s = 0;
	for (int i = 0; i < n; i++)
		s += (uint32_t)v[i];
	return (int)s;
}

int _m_enc_mu(int mxa, int mna, int mxh, int mnh, int mxd, int mnd)
{
	int v[6] = { mxa, mna, mxh, mnh, mxd, mnd };
	return MU_KEY ^ sum(v, 6);
}

int _m_dec_mu(int mxa, int mna, int mxh, int mnh, int mxd, int mnd, int b)
{
	return _m_enc_mu(mxa, mna, mxh, mnh, mxd, mnd) == b ? 1 : 0;
}

int _m_enc_gu(int a, int h, int d)
{
	int v[3] = { a, h, d };
	return GU_KEY ^ sum(v, 3);
}

int _m_dec_gu(int a, int h, int d, int b)
{
	return _m_enc_gu(a, h, d) == b ? 1 : 0;
}

int64_t _g_enc_dg(int64_t d)
{
	return d ^ DG_MASK;
}

int64_t _g_dec_dg(int64_t d)
{
	return d ^ DG_MASK;
}

/* Hands out a copy of the save key in memory that _freePtr releases. */
void _savepwd(void **ptrData, int *len)
{
	size_t n = strlen(save_key);
	*ptrData = malloc(n);
	memcpy(*ptrData, save_key, n);
	*len = (int)n;
}

void _freePtr(void **ptrData)
{
	free(*ptrData);
	*ptrData = NULL;
}
